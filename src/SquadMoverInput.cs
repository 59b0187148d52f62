/*
 * Stores in PlayerPrefs whether the right mouse button moves squads. The static constructor writes
 * a default of true before any first use, but only if no value is saved yet.
 */
using Utilities.Extensions;

public static class SquadMoverInput
{
    private const string RMB_MOVES_SQUAD_KEY_NAME = "RMB_Moves_Squad";
    private const bool MOVING_BY_RMB_DEFAULT_VALUE = true;
    
    public static bool IsMoveSquadByRMB => PlayerPrefsExtension.GetBool(RMB_MOVES_SQUAD_KEY_NAME);

    static SquadMoverInput()
    {
        PlayerPrefsExtension.SetBoolIfNotExists(RMB_MOVES_SQUAD_KEY_NAME,MOVING_BY_RMB_DEFAULT_VALUE);
    }

    public static void SetMovingByRMB(bool value)
    {
        // The value persists across sessions through PlayerPrefs.
        PlayerPrefsExtension.SetBool(RMB_MOVES_SQUAD_KEY_NAME,value);
    }
}
