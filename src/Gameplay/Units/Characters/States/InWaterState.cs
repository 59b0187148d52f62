/*
 * Character state for being in water. Entering it enables movement and the water animation, each
 * Execute drives movement through CustomUpdate, and leaving it turns both off again.
 */
namespace Gameplay.Units.Characters.States
{
	public class InWaterState : CharacterState
	{
		public InWaterState(Character character) : base(character) {}
        
		public override global::Core.States.StateType Type => global::Core.States.StateType.InWater;

		public override void OnStart()
		{
			Character.Movement.enabled = true;
			Character.AnimationController.SetInWater(true);
		}

		public override void Execute()
		{
			Character.Movement.CustomUpdate();
		}

		public override void OnEnd()
		{
			Character.Movement.enabled = false;
			Character.AnimationController.SetInWater(false);
		}
	}
}
