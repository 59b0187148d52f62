/*
 * Sequence that guards the ground-resource pickup with three checks on work hours and held
 * resources, then runs MoveToResourceOrWaitIfNoResource.
 */
using BehaviourTreeCore.Nodes;
using Gameplay.Units.Characters;

namespace Gameplay.Units.IndividualAI.Controls
{
	public class PickResourcesSequence : SequenceNode
	{
		private readonly Character _character;

		public PickResourcesSequence(Character character)
		{
			_character = character;
			AddCondition(character.WorkModule.IsWorkHour, false);
			AddCondition(character.ResourceInHandModule.HaveResource);
			AddCondition(HaveResourceToPickUp, false);
			AddSequence(new MoveToResourceOrWaitIfNoResource(_character));
		}

		/// <summary>
		/// Wraps the property in a method so it can be passed as a condition delegate.
		/// </summary>
		private bool HaveResourceToPickUp()
		{
			return _character.ResourceInHandModule.HaveResourceToPickUp;
		}
	}
}
