/*
 * Bit flags where None is zero and All, as ~0, sets every bit.
 */
namespace MapEssentials.From112.WebServices
{
    public enum GameChalange
    {
        None = 0,
        NoElectrisity = 1 << 0,
        OldPeopleGoodBuy = 1 << 1,
        All = ~0
    }
}
