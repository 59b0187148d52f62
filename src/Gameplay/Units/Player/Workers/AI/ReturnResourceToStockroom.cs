/*
 * A sequence that, depending on night time, whether the character holds a resource, whether its
 * work needs one and whether a stockroom has space, walks the character to a stockroom with free
 * space and hands the resource back.
 */
using Gameplay.Units.Characters;
using Controllers.Time;

namespace Gameplay.Units.Player.Workers.AI
{
	public class ReturnResourceToStockroom : BehaviourTreeCore.Nodes.SequenceNode
	{
		private readonly Character _character;
		
		public ReturnResourceToStockroom(Character character)
		{
			_character = character;
			AddCondition(TimeController.IsNight, true);
			AddCondition(character.ResourceInHandModule.HaveResource, false);
			AddCondition(character.WorkModule.NeedResource, true);
			AddCondition(HasStockroomWithSpace, false);
			// The stockroom with free space is fetched through the delegate when the node runs, so
			// the choice reflects current stock levels.
			AddFallback(new GoToEnterable<Buildings.Building>(character, character.ResourceInHandModule.GetStockroomWithFreeSpace));
			// This is the final step. Its result, the return value of ReturnResourceToStockroom,
			// decides how the sequence ends.
			AddCondition(ReturnResourceToNearestStockroom, false);
		}

		private bool ReturnResourceToNearestStockroom()
		{
			return _character.ResourceInHandModule.ReturnResourceToStockroom();
		}

		private bool HasStockroomWithSpace()
		{
			return _character.HasStockroomSpaceForCrate();
		}
	}
}
