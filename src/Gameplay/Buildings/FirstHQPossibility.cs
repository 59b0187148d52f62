/*
 * Results of checking a building as a first HQ: it could be, it is too small or too big, or it is
 * on the edge.
 */
namespace Gameplay.Buildings
{
    public enum FirstHqPossibility
    {
        CouldBe,
        TooSmall,
        TooBig,
        OnTheEdge
    }
}
