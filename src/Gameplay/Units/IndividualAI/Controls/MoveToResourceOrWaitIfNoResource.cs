/*
 * Sequence that blocks until some stockroom has free space, then leaves any enterable, walks to a
 * resource on the ground and picks it up.
 */
using Gameplay.Units.Characters;
using Gameplay.Units.GroupAI.Actions;
using BehaviourTreeCore.Nodes;

namespace Gameplay.Units.IndividualAI.Controls
{
	public class MoveToResourceOrWaitIfNoResource : SequenceNode
	{
		private readonly Character _character;

		public MoveToResourceOrWaitIfNoResource(Character character)
		{
			_character = character;
			// This is checked once, at construction, so only a character that had work at that
			// moment gets the no-resources notice step.
			if (_character.WorkModule.CurrentWork != null)
			{
				AddAction(new SayWorkerHasNoResources(_character));
			}
			// Returns Running for as long as no stockroom has room, which holds the rest of the
			// sequence back.
			AddAction(new WaitUntilCondition(_character.ResourceInHandModule.DoesAnyStockroomHasFreeSpace));
			AddFallback(new ExitEnterableObject(_character));
			AddAction(_character.ResourceInHandModule.MoveToResourceOnGround);
			AddAction(new MoveToDestination(character));
			AddAction(_character.ResourceInHandModule.PickUpResource);
		}
	}
}
