/*
 * Owns the list of worker characters. It creates workers, adopts matured children, updates each
 * worker every frame and removes a worker when its character is destroyed. Initial workers are
 * created once, on the first FirstHqAdaptedSignal. Every update fires WorkersAmountChangedSignal
 * when the count has changed, and raises OnShiftEnd once during the hour before sunset. AddWorker
 * registers a worker with the citizen and work controllers, RemoveWorker undoes that, and
 * ConsumeFood feeds workers from the stockroom container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Controllers.CharacterLogic;
using Controllers.Time;
using Game;
using Gameplay.GameResources;
using Gameplay.Signals;
using Gameplay.Units.Characters;
using Gameplay.Units.FoodConsuming;
using Gameplay.Units.Player.Workers.AI;
using Gameplay.Units.Workers;
using Gameplay.Units.Workers.WorkSystem;
using GameCustomization;
using JetBrains.Annotations;
using ModestTree;
using ScriptableObjectScripts.Radio;
using UnityEngine;
using Zenject;

namespace Gameplay.Units.Player.Workers
{
    [UsedImplicitly]
    public class WorkersController : IUpdatable
    {
        private readonly GameCustomize _gameCustomize;
        private readonly WorkersConfig _workersConfig;
        private readonly StockroomsController _stockroomsController;
        private readonly WorkersRadio _workersRadio;
        private readonly TextureRandomizerController _textureRandomizerController;

        /// <summary>
        /// Field-injected after construction, so these are not set inside the constructor.
        /// </summary>
        [Inject] private WorkController _workController;
        [Inject] private Character.Factory _characterFactory;
        [Inject] private GameConfig _gameConfig;

        private readonly List<Character> _workers = new List<Character>();

        private readonly CitizensController _citizensController;
        private readonly SignalBus _signalBus;

        public IReadOnlyList<Character> Workers => _workers;
        public event Action OnShiftEnd;
        public static int WorkersCount { get; private set; }
        /// <summary>
        /// Static ratio of available workers to all workers. With zero workers, the float division
        /// gives NaN or infinity rather than throwing.
        /// </summary>
        public static float PercentOfAvailableWorkers => (float) WorkController.AvailableWorkersCount / WorkersCount;
        /// <summary>
        /// Latch so OnShiftEnd fires once per pre-sunset window.
        /// </summary>
        private bool _endShiftInvoked;
        private int _previousWorkersAmount;
        
        public WorkersController(
            GameCustomize gameCustomize, WorkersConfig workersConfig,
            WorkersRadio workersRadio, StockroomsController stockroomsController, TextureRandomizerController textureRandomizerController,
            CitizensController citizensController, SignalBus signalBus)
        {
            _gameCustomize = gameCustomize;
            _workersConfig = workersConfig;
            _stockroomsController = stockroomsController;
            _workersRadio = workersRadio;
            _textureRandomizerController = textureRandomizerController;

            _citizensController = citizensController;
            _citizensController.OnCitizenMatured += TransformChildIntoWorker;
            _signalBus = signalBus;
            
            _signalBus.DeclareSignal<WorkersAmountChangedSignal>();
            _signalBus.DeclareSignal<InitialWorkersCreatedSignal>();
            _signalBus.Subscribe<FirstHqAdaptedSignal>(OnHqAdopted);
        }

        private void OnHqAdopted(FirstHqAdaptedSignal signal)
        {
            CreateInitialWorkers();
            // Unsubscribing makes the initial creation run only for the first signal.
            _signalBus.Unsubscribe<FirstHqAdaptedSignal>(OnHqAdopted);
        }

        public void CustomUpdate()
        {
            // Iterating backward keeps indexes valid if a worker leaves the list during the loop.
            for (int i = _workers.Count - 1; i >= 0; i--)
            {
                _workers[i].CustomUpdate();
            }

            // Compares with the count seen on the previous update, so the signal fires once per
            // change and not every frame.
            if (_previousWorkersAmount != _workers.Count)
            {
                _previousWorkersAmount = _workers.Count;
                _signalBus.Fire(new WorkersAmountChangedSignal(_workers.Count));
            }

            // Example: with sunset at 19, the window is hour 18 to 19. The first update inside it
            // invokes OnShiftEnd, and the latch resets only once the hour falls outside the
            // window.
            if (TimeController.IsHourBetween(TimeController.SunsetHour - 1, TimeController.SunsetHour))
            {
                if (!_endShiftInvoked)
                {
                    OnShiftEnd?.Invoke();
                    _endShiftInvoked = true;
                }
            }
            else
            {
                _endShiftInvoked = false;
            }
        }

        private void CreateInitialWorkers()
        {
            // The int cast truncates, so a 1.5 multiplier on 5 gives 7 workers, while children use
            // RoundToInt. Textures are randomized again for the whole list afterwards.
            CreateWorkers((int) (_gameCustomize.PeopleCountMultiplier * _gameConfig.workersInitialValue));
            _textureRandomizerController.RandomizeTexturesForWorkers(_workers);
            _signalBus.Fire(new InitialWorkersCreatedSignal());
            _citizensController.MakeBabies(Mathf.RoundToInt(_gameCustomize.PeopleCountMultiplier * _gameConfig.childrenInitialValue), false);
        }

        public void CreateWorkers(int amount)
        {
             CreateNewWorkers(amount, Vector3.zero);
        }
        
        public void CreateNewWorkers(int amount, Vector3 position)
        {
            for (int i = 0; i < amount; i++)
            {
                GenerateNewWorker(position, null);
            }
        }

        private void TestNames()
        {
            foreach (Character worker in _workers)
            {
                Debug.Log(worker.Name);
            }
        }

        /// <summary>
        /// Vector3.zero means no position was given: the worker is teleported to its house's first
        /// entrance and entered into the house.
        /// </summary>
        public Character GenerateNewWorker(Vector3 position, CharacterInfo characterInfo)
        {
            Character worker = CreateWorker(characterInfo);
            if (position != Vector3.zero)
            {
                worker.Movement.Teleport(position, true);
            }
            else
            {
                worker.Movement.Teleport(worker.HouseData.House.GetEntrances()[0], true);
                worker.HouseData.House.Enter(worker);
            }
            
            return worker;
        }

        public Character CreateWorker(CharacterInfo characterInfo)
        {
            // A null info makes the citizens controller generate a new one.
            if (characterInfo == null)
            {
                characterInfo = _citizensController.GenerateCitizenInfo();
            }
            
            Character worker = _characterFactory.Create(_workersConfig.WorkerDraft, characterInfo, false);
            AddWorker(worker);
            _textureRandomizerController.RandomizeTextureForWorker(worker);
            
            return worker;
        }
        
        public void AddWorker(Character worker)
        {
            _citizensController.AddCitizen(worker);
            worker.RefreshCircleColor(false);
            worker.SetFogOfWarState(true);

            // A behaviour tree is created only when none is already set.
            if (worker.BehaviourTree == null)
            {
                worker.BehaviourTree = new WorkerBehaviourTree(worker);
            }
            
            worker.OnCharacterDestroyed += OnWorkerDestroyed;

            _workers.Add(worker);
            // The static WorkersCount is refreshed right after the list changes.
            WorkerCountChanged();
            
            _workController.AddWorker(worker);
        }

        private void WorkerCountChanged()
        {
            WorkersCount = _workers.Count;
        }

        private void OnWorkerDestroyed(Character worker)
        {
            RemoveWorker(worker);
        }

        private void TransformChildIntoWorker(Character child)
        {
            // The child gets the worker draft's data before it is registered as a worker.
            child.SetData(_workersConfig.WorkerDraft);
            AddWorker(child);
        }

        public void RemoveWorker(Character worker)
        {
            // Clears the behaviour tree and the destroy subscription before removing the worker
            // from the list and from the work controller.
            worker.BehaviourTree = null;
            worker.OnCharacterDestroyed -= OnWorkerDestroyed;
            _workers.Remove(worker);
            WorkerCountChanged();
            
            _workController.OnWorkerDestroyed(worker);
        }

        /// <summary>
        /// Every worker eats from the shared stockroom container. Workers that should die are
        /// gathered in a set and killed only after all have eaten. The radio reports deaths in
        /// preference to a starving warning.
        /// </summary>
        public void ConsumeFood(FoodConsumingData foodConsumingData)
        {
            bool anyIsStarving = false;
            bool anyShouldDie = false;
            
            HashSet<FoodConsumer> consumersToKill = new HashSet<FoodConsumer>();
            
            for (int i = _workers.Count - 1; i >= 0; i--)
            {
                ResourcesContainer resourcesContainer = _stockroomsController.Container;
                _workers[i].FoodConsumer.TryToConsume(resourcesContainer, foodConsumingData);
                
                anyIsStarving = anyIsStarving || _workers[i].FoodConsumer.IsStarving;
                anyShouldDie = anyShouldDie || _workers[i].FoodConsumer.ShouldDie;

                if (_workers[i].FoodConsumer.ShouldDie)
                {
                    consumersToKill.Add(_workers[i].FoodConsumer);
                }
            }

            // Drains the set one consumer at a time until it is empty.
            while (!consumersToKill.IsEmpty())
            {
                FoodConsumer consumerToKill = consumersToKill.FirstOrDefault();
                consumerToKill?.KillFromStarving(foodConsumingData);
                consumersToKill.Remove(consumerToKill);
            }
            
            if (anyShouldDie)
            {
                _workersRadio.SayWorkerNoFoodDead();
            }
            else if (anyIsStarving)
            {
                _workersRadio.SayWorkerNoFoodWarning();
            }
        }
    }
}
