/*
 * Identifiers for input tip data for each cursor or mode; None sits mid-list at value 5, not at
 * zero.
 */
namespace ScriptableObjectScripts.InputTips
{
    public enum InputTipDataId
    {
        AdaptationCursorTip,
        TowerCursorTip,
        WallCursorTip,
        FarmCursorTip,
        AreaWorkCursorTip,
        None,
        SquadManagementTip,
        SquadInVehicleTip,
        GateCursorTip
    }
}
