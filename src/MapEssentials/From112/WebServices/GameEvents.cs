/*
 * Bit flags where None is zero and All, as ~0, sets every bit.
 */
namespace MapEssentials.From112.WebServices
{
    public enum GameEvents
    {
        None = 0,
        erthquake = 1 << 0,
        tornado = 1 << 1,
        atomicWar = 1 << 2,
        All = ~0
    }
}
