/*
 * Switches a character between worker and other roles by swapping its draft and its registration
 * with the workers controller. Becoming a worker also leaves the group, turns the flashlight off,
 * drops carried items at the nearest stockroom and stops movement. Converting away from worker
 * unregisters the character and turns its fog-of-war state off before the new draft is applied.
 */
using Controllers;
using Gameplay.Buildings;
using Gameplay.Units.Player;
using Gameplay.Units.Player.Workers;
using Gameplay.Units.Workers;
using JetBrains.Annotations;
using Zenject;

namespace Gameplay.Units.Characters
{
    [UsedImplicitly]
    public class CharactersConverter
    {
        [Inject] private WorkersController _workersController;
        [Inject] private WorkersConfig _workersConfig;
        [Inject] private SquadsConfig _squadsConfig;
        [Inject] private StockroomsController _stockroomsController;

        public void ConvertToWorker(Character character)
        {
            character.AssignGroup(null, false);
            character.SetData(_workersConfig.WorkerDraft);

            if (character.Flashlight != null)
                character.Flashlight.TurnOff();

            Building stockroom = _stockroomsController.GetNearestStockroom(character.Position);
            // If no stockroom is found, the character keeps its items.
            if (stockroom != null)
                character.ItemsContainer.DropAllItemsTo(stockroom);

            _workersController.AddWorker(character);

            character.Movement.StopMoving();
        }

        public void ConvertToSoldier(Character worker)
        {
            // Soldiers take the character draft from the squad's group draft.
            ConvertTo(worker, _squadsConfig.GroupDraft.CharacterDraft);
        }

        public void ConvertTo(Character worker, CharacterDraft draft)
        {
            _workersController.RemoveWorker(worker);
            worker.SetFogOfWarState(false);
            worker.SetData(draft);
        }
    }
}
