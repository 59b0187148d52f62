/*
 * Empty class used as a signal; only its type carries information.
 */
namespace Gameplay.Units.Player
{
    public class ClearAllSelectedObjectsSignal
    {
    }
}
