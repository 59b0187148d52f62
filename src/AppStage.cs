/// <summary>
/// Lists the four application stages, from ALPHA through GamePlay.
/// </summary>
public enum AppStage
{
    ALPHA, DEMO, PROLOGUE, GamePlay
}
