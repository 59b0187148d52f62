/*
 * Current activity of a player group, stored as a short.
 */
namespace Gameplay.Units.Player
{
    public enum PlayerGroupStatus : short
    {
        None,
        Idle, 
        Attack,
        Move,
        Patrolling,
        Scavenging,
        ReadyForExchange,
    }
}
