using UnityEngine;

public class MenuTitleVersion : MonoBehaviour
{
    #region SERIALIZED FIELDS

    [SerializeField] 
    private GameObject demoText;

    [SerializeField] private GameObject prologueText;

    #endregion
    
    /// <summary>
    /// The whole object hides itself at start, so demoText and prologueText are never shown by this
    /// script.
    /// </summary>
    private void Start()
    {
        gameObject.SetActive(false);
    }
}
