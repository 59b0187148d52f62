/*
 * Immutable value carrying a mission's id. The readonly fields mean no copy can change the id once
 * it is constructed.
 */
namespace UI.Missions.Signals
{
    public readonly struct RefreshMissionPanelSignal
    {
        public readonly string MissionId;

        public RefreshMissionPanelSignal(string missionId)
        {
            MissionId = missionId;
        }
    }
}
