/*
 * Category of radio speaker: squad or manager zone.
 */
namespace ScriptableObjectScripts.Radio
{
    public enum VoiceType
    {
        Squad,
        ManagerZone
    }
}
