/*
 * Three race values for human characters.
 */
namespace ScriptableObjectScripts
{
    public enum HumanRace
    {
        AfroAmericans,
        Asian,
        Caucasian
    }
}
