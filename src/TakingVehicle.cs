/*
 * Behaviour-tree action that fails unless the character has a vehicle to take and has reached its
 * destination. It then takes the vehicle and succeeds. It keeps running while the group still
 * counts as walking, so the next tick repeats the checks.
 */
using BehaviourTreeCore.Nodes;
using Gameplay.Units.Characters;

public class TakingVehicle : Action
{
    private readonly Character _character;

    public TakingVehicle(Character character)
    {
        _character = character;
    }

    protected override BehaviourTreeStatus OnTick()
    {
        if (!_character.VehicleModule.HaveVehicleToTake() || !_character.Movement.HasReachedDestination())
        {
            return BehaviourTreeStatus.Failure;
        }

        _character.VehicleModule.TakeVehicle();
        
        if (!_character.Group.VehicleHandler.IsWalkingGroup)
        {
            return BehaviourTreeStatus.Success;
        }
        // While the group is walking, a later tick can fail if HaveVehicleToTake becomes false.
        return BehaviourTreeStatus.Running;
    }
}
