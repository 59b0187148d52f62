/*
 * Levels easy, medium and hard, with easy as the zero value.
 */
namespace MapEssentials.From112.WebServices
{
    public enum Dificulty
    {
        easy,
        medium,
        hard
    }
}
