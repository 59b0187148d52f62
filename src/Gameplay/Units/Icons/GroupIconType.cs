/*
 * Icon kind for a group: vehicle, human, swarm or infected.
 */
namespace Gameplay.Units.Icons
{
    public enum GroupIconType
    {
        Vehicle=0,
        Human=1,
        Swarm=2,
        Infected=3
    }
}
