/*
 * Adds Enable, which activates the module and then shows the structure, and does nothing when the
 * condition is false.
 */
using Gameplay.Rebuilding;

public abstract class ModulePanelWithStructure : ModulePanel
{
    public abstract void ShowModuleWithStructure(Structure structure);

    public void Enable(Structure structure, bool condition)
    {
        if (condition)
        {
            gameObject.SetActive(true);
            ShowModuleWithStructure(structure);
        }
    }
}
