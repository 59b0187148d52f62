/*
 * Enumerates the kinds of button sound, from regular clicks to highlights.
 */
namespace Audio
{
    public enum ButtonAudioType
    {
        Regular,
        Return,
        Apply,
        Wrong,
        Highlight,
        InterfaceClick,
        CitySelection,
        AdaptingHighlight
    }
}
