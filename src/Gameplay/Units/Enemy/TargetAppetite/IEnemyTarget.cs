/*
 * A target enemy groups can pick, with opponent count, type and group-specific checks.
 */
namespace Gameplay.Units.Enemy.TargetAppetite
{
    public interface IEnemyTarget : ITarget
    {
        int OpponentNumber { get; }
        TargetType TargetType { get; }

        bool IsAttacking(Group group);
        
        bool CanBeTargeted(Group group);
    }
}
