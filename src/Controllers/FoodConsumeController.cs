/*
 * Runs the feeding step at a configured hour of the game day. It listens to the time controller's
 * hour-change event. When the current hour matches GameConfig.hourOfConsuming, it fetches one
 * FoodConsumingData and passes that same object to squads, then to children through the citizens
 * controller, then to workers. Dispose unhooks the hour event.
 */
using System;
using Gameplay.Units.FoodConsuming;
using Gameplay.Units.Player.Workers;
using Zenject;
using Gameplay.Units;
using Controllers.CharacterLogic;
using Controllers.Time;

namespace Controllers
{
    public class FoodConsumeController : IDisposable
    {
        private readonly WorkersController _workersController;
        private readonly SquadsController _squadsController;
        private readonly CitizensController _citizensController;
        private readonly TimeController _timeController;
        private readonly Game.GameConfig _gameConfig;
        private readonly Game.FoodConsumingConfig _foodConsumingConfig;

        public FoodConsumeController(
            WorkersController workersController,
            SquadsController squadsController,
            TimeController timeController,
            Game.GameConfig gameConfig,
            Game.FoodConsumingConfig foodConsumingConfig,
            CitizensController citizensController)
        {
            _workersController = workersController;
            _squadsController = squadsController;
            _timeController = timeController;
            _gameConfig = gameConfig;
            _foodConsumingConfig = foodConsumingConfig;
            // Subscribing in the constructor means feeding checks begin as soon as the container
            // creates this object.
            _timeController.OnHourChanged += HandleHourChange;
            _citizensController = citizensController;
        }

        public void Dispose()
        {
            _timeController.OnHourChanged -= HandleHourChange;
        }

        private void HandleHourChange()
        {
            if (IsTimeToConsume())
            {
                // The data is fetched once per matching hour and shared by all three consumers, so
                // they all see the same values.
                FoodConsumingData foodConsumingData = _foodConsumingConfig.GetFoodConsumingData();

                _squadsController.ConsumeFood(foodConsumingData);
                _citizensController.FeedChildren(foodConsumingData);

                _workersController.ConsumeFood(foodConsumingData);
            }
        }

        private bool IsTimeToConsume()
        {
            // The hour is compared within 0.01 instead of with ==. For example, a float hour of
            // 7.0 matches a configured 7, while 7.5 or 6.99 does not.
            return Math.Abs(Controllers.Time.TimeController.Hour - _gameConfig.hourOfConsuming) < 0.01f;
        }
    }
}
