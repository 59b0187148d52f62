/*
 * Exposes the Movement of anything that can move.
 */
namespace Gameplay.Units.Movements
{
    public interface IMovable
    {
        Movement Movement { get; }
    }
}
