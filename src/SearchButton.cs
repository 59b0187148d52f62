using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Both methods are empty, so this component has no behaviour.
/// </summary>
public class SearchButton : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
