/*
 * Debug helper that logs every worker and then every squad member, with object name, character
 * name and health, using controllers injected by Zenject.
 */
using UnityEngine;
using Zenject;

namespace Gameplay.Units.Player.Workers
{
    public class CitizensTester : MonoBehaviour
    {
        private WorkersController _workersController;
        private SquadsController _squadsController;

        /// <summary>
        /// Zenject injection method; both controllers are null until it runs.
        /// </summary>
        [Inject]
        public void Construct(WorkersController workersController, SquadsController squadsController)
        {
            _workersController = workersController;
            _squadsController = squadsController;
        }

        public void PrintAllCitizens()
        {
            foreach (Characters.Character worker in _workersController.Workers)
            {
                Debug.Log($"{worker.gameObject.name} {worker.CharacterInfo.Name} is worker. Health:{worker.Health.Hp}");
            }

            foreach (Group squad in _squadsController.Squads)
            {
                foreach (Characters.Character citizen in squad.Characters)
                {
                    Debug.Log($"{citizen.gameObject.name} {citizen.CharacterInfo.Name} is squad member. Health:{citizen.Health.Hp}");
                }
            }
        }
    } 
}
