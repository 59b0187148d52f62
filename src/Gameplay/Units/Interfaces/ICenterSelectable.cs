/*
 * Single callback that selects an object after centering on it.
 */
namespace Gameplay.Units.Interfaces
{

    public interface ICenterSelectable
    {
        void SelectAfterCentering();
    }
}
