/*
 * Defines four categories a UI screen can be assigned to.
 */
namespace Analytics
{
    public enum UIScreenCategory
    {
        Default,
        Popup,
        Settings,
        Launcher
    }
}
