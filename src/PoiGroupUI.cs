/*
 * Shows a group's name and icon once Init sets them, and toggles its own GameObject; Hide
 * deactivates only when the object is itself active.
 */
using UnityEngine;
using UnityEngine.UI;

public class PoiGroupUI : MonoBehaviour
{
    [SerializeField]
    protected Image groupIcon;

    [SerializeField]
    protected TMPro.TextMeshProUGUI groupName;

    public void Init(string name, Sprite icon)
    {
        groupName.text = name;
        groupIcon.sprite = icon;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        if (gameObject.activeSelf)
            gameObject.SetActive(false);
    }
}
