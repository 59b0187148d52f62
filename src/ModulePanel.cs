/*
 * Disable calls a module's OnPanelClose cleanup only when the module is active, then hides it.
 */
using UnityEngine;

public abstract class ModulePanel : MonoBehaviour
{
    public abstract void OnPanelClose();

    public void Disable()
    {
        if (gameObject.activeSelf == true)
        {
            OnPanelClose();
            gameObject.SetActive(false);
        }
    }
}
