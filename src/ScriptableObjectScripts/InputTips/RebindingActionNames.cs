/*
 * Names of input actions that can be rebound.
 */
namespace ScriptableObjectScripts.InputTips
{
    public enum RebindingActionNames
    {
        PrimaryAction,
        SecondaryAction,
        RotateCamera,
        RotatePlacableObject
    }
}
