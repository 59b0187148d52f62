/*
 * Identifies the input tips that can be displayed; each name pairs an input with its action, and
 * values are fixed explicitly.
 */
namespace ScriptableObjectScripts.InputTips
{
    public enum InputTipDirectiveId
    {
        LMB_select = 0,
        LMB_place = 1,
        LMB_ROTATE_rotate = 2,
        LMB_DRAG_place_many = 3,
        LMB_CTRL_dont_snap = 4,
        LMB_MARKAREA_select_area = 5,
        RMB_cancel = 6,
        Z_C_rotate = 7,
        Q_E_rotate_camera = 8,
        RMB_redirect = 9,
        LMB_DRAG_partially_adaptation = 10
    }
}
