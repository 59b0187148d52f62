/*
 * Selects which name and surname headings NamesDatabase reads.
 */
namespace Plugins.CharacterNameGenerator
{
    public enum GenderType
    {
        Male,
        Female
    }
}
