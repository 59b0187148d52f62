/*
 * Writes one random integer into a TextMeshPro label, once, in Awake.
 */
using TMPro;
using UnityEngine;

public class RandomValue : MonoBehaviour
{
    #region SERIALIZED FIELDS

    [SerializeField]
    private int min;

    [SerializeField]
    private int max = 1000;

    [SerializeField]
    public TextMeshProUGUI randomValueText;

    #endregion

    private void Awake()
    {
        // Unity's integer Range excludes the maximum, so the default min of 0 and max of 1000 give
        // values from 0 to 999.
        int value = Random.Range(min, max);
        randomValueText.text = value.ToString();
    }

    private void Reset()
    {
        // Runs in the editor when the component is added or reset, taking the label from the same
        // GameObject.
        randomValueText = gameObject.GetComponent<TextMeshProUGUI>();
    }
}
