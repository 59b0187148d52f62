/*
 * Assembles a worker's behaviour tree. The pause and death conditions are added first. The
 * controls follow in the order added: picking up resources, returning them, taking them from a
 * stockroom, doing work and going home. The nested node classes build the shelter and house-return
 * branches from GoToEnterable.
 */
using Gameplay.Units.AI.Tasks;
using BehaviourTreeCore;
using BehaviourTreeCore.Nodes;
using Gameplay.Units.Characters;
using Gameplay.Units.IndividualAI.Conditions;
using Gameplay.Units.IndividualAI.Controls;

namespace Gameplay.Units.Player.Workers.AI
{
	public class WorkerBehaviourTree : BehaviourTree
	{
		public WorkerBehaviourTree(Character worker)
		{
			AddCondition(new GamePausedCondition());
			AddCondition(new IsCharacterDead(worker));
			
			AddControl(new PickResourcesSequence(worker));
			AddControl(new ReturnResourceToStockroom(worker));
			AddControl(new TakeResourceFromStockroom(worker));
			AddControl(new ExecuteWork(worker));
			AddControl(new ReturnToHouse(worker));
		}

		private class HideInBuilding : SequenceNode
		{
			private readonly Character _character;

			public HideInBuilding(Character character)
			{
				_character = character;

				AddCondition(IsEnemyGroupClose, false);
				AddFallback(new GoToEnterable<Buildings.Building>(character, character.ShelterFinder.GetShelter));
			}

			/// <summary>
			/// Walks the groups reported by the collision detector and returns true at the first
			/// entry of type Group that IsAThreat flags. Entries of other types are skipped, and an
			/// empty list gives false.
			/// </summary>
			private bool IsEnemyGroupClose()
			{
				for (int i = 0; i < _character.CollisionDetector.Groups.Count; i++)
				{
					if (_character.CollisionDetector.Groups[i] is Group gen)
					{
						if (_character.IsAThreat(gen))
						{
							return true;
						}
					}
				}
				return false;
			}
		}
		
		private class ReturnToHouse : SequenceNode
		{
			private readonly Character _character;

			public ReturnToHouse(Character character)
			{
				_character = character;
				AddFallback(new GoToEnterable<Buildings.Building>(character, GetHouse));
			}

			/// <summary>
			/// Reads HouseData.House each time the node runs, so a reassigned house is picked up
			/// without rebuilding the tree.
			/// </summary>
			private Buildings.Building GetHouse()
			{
				return _character.HouseData.House;
			}
		}
	}
}
