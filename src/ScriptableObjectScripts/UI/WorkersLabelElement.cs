/*
 * Label actions: count, add, remove, set max and remove all.
 */
namespace ScriptableObjectScripts.UI
{
    public enum WorkersLabelElement
    {
        Count,
        Add,
        Remove,
        SetMax,
        RemoveAll
    }
}
