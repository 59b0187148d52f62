/*
 * Fallback that passes when the character is already inside the stockroom returned by the
 * delegate. Otherwise it runs a sequence that leaves any enterable, walks to the stockroom, lets
 * the group vehicle handler unload and leave, walks again, unloads the character's own vehicle
 * module and enters.
 */
using BehaviourTreeCore.Nodes;
using Gameplay.Core.EnterableSystem;
using Gameplay.Units.Characters;
using UnityEngine;

namespace Gameplay.Units.IndividualAI.Controls
{
	public class GoToStockroomFallback : FallbackNode
	{
		/// <summary>
		/// The stockroom is passed as a delegate and read again on each use, so a changed target is
		/// used mid-sequence.
		/// </summary>
		public GoToStockroomFallback(Character character, System.Func<IEnterable> stockroom)
		{
			AddCondition(() => character.IsInside(stockroom()), false);
			AddSequence(new MoveToStockroomSequence(character, stockroom));
		}

		private class MoveToStockroomSequence : SequenceNode
		{
			public MoveToStockroomSequence(Character character, System.Func<IEnterable> stockroom)
			{
				AddFallback(new ExitEnterableObject(character));
				AddAction(() => character.Movement.MoveTo(stockroom()));
				AddAction(new MoveToDestination(character));
				AddAction(character.Group.VehicleHandler.TakeResourcesFromVehicle);
				AddAction(character.Group.VehicleHandler.LeaveWaitingVehicle);
				// A new move is issued after the vehicle steps, and the next MoveToDestination
				// waits for that arrival before the character unloads and enters.
				AddAction(() => character.Movement.MoveTo(stockroom()));
				AddAction(new MoveToDestination(character));
				AddAction(character.VehicleModule.TakeResourceFromVehicle);
				AddAction(() => character.Enter(stockroom()));
			}
		}
	}
}
