/*
 * Computes a mood modifier from how well citizens are housed. It recalculates when the house
 * assigner reports reassigned workers, and once when the initial workers signal fires. Each
 * recalculation weights each housing priority's modifier by that priority's share of residents,
 * then picks a description from the draft's ranges and raises the changed event. The draft must be
 * a LivingQuartersMoodModifierDraft, since every recalculation reads its arrays.
 */
using Controllers;
using Gameplay.Buildings;
using Gameplay.Signals;
using Language;
using UnityEngine;
using Zenject;

namespace Gameplay.Mood
{
    public class LivingQuartersMoodModifier : MoodModifier
    {
        private BuildingsController _buildingsController;
        private HouseAssigner _houseAssigner;
        private LivingQuartersMoodModifierDraft _draft;
        private SignalBus _signalBus;

        public LivingQuartersMoodModifier(BuildingsController buildingsController, HouseAssigner houseAssigner, MoodModifierDraft draft, SignalBus signalBus)
        {
            _buildingsController = buildingsController;
            _houseAssigner = houseAssigner;
            _signalBus = signalBus;

            if (draft is LivingQuartersMoodModifierDraft livingQuartersMoodModifierDraft)
            {
                _draft = livingQuartersMoodModifierDraft;
            }
            
            _houseAssigner.OnWorkersReassigned += RecalculateModifier;
            _signalBus.Subscribe<InitialWorkersCreatedSignal>(InitialRecalculation);
        }

        public override void Dispose()
        {
            _houseAssigner.OnWorkersReassigned -= RecalculateModifier;
        }

        ~LivingQuartersMoodModifier()
        {
            Dispose();
        }

        private void   InitialRecalculation()
        {
            RecalculateModifier();
            // Unsubscribing after the first run makes this a one-time recalculation; later updates
            // come only through OnWorkersReassigned.
            _signalBus.Unsubscribe<InitialWorkersCreatedSignal>(InitialRecalculation);
        }

        private void RecalculateModifier()
        {
            // Slots are indexed by house priority, so every HousePriority must be below the number
            // of accommodation entries; slot 0 also collects residents over capacity.
            var workersPerPriority = new int[_draft.accommodationMoodModifiers.Length];
            
            for (int i = 0; i < workersPerPriority.Length; i++)
            {
                workersPerPriority[i] = 0;
            }

            var totalWorkers = 0;
            var adaptedBuildings = _buildingsController.AdaptedBuildings;

            for (int i = 0; i < adaptedBuildings.Count; i++)
            {
                if (adaptedBuildings[i].Draft.HasLivingQuartersModule == false)
                {
                    continue;
                }

                var capacity = adaptedBuildings[i].Draft.GetLivingCapacity(adaptedBuildings[i].Volume, adaptedBuildings[i].PartialBuildingHandler.CurrentPartialValue);
                
                // Residents over capacity count as priority 0. Example: capacity 4, 6 residents
                // and priority 2 add 2 to slot 0 and 4 to slot 2.
                if (adaptedBuildings[i].LivingCitizens.Count > capacity)
                {
                    workersPerPriority[0] += adaptedBuildings[i].LivingCitizens.Count - capacity;
                    workersPerPriority[adaptedBuildings[i].Draft.HousePriority] += capacity;
                }
                else
                {
                    workersPerPriority[adaptedBuildings[i].Draft.HousePriority] += adaptedBuildings[i].LivingCitizens.Count;
                }

                totalWorkers += adaptedBuildings[i].LivingCitizens.Count;
            }

            // With no residents, the previous value and description stay and no change event
            // fires, which also avoids dividing by zero.
            if (totalWorkers == 0)
            {
                return;
            }

            _modifierValue = 0;
            
            for (int i = 0; i < workersPerPriority.Length; i++)
            {
                // GetModifier matches slot i against accommodationLevel, not array position.
                // Example: 4 residents at level 2 (+10) and 2 at level 0 (-5) give 4/6*10 +
                // 2/6*(-5) = 5.
                _modifierValue += ((float) workersPerPriority[i] / (float) totalWorkers) * _draft.GetModifier(i);
            }

            UpdateDescription();
            InvokeModifierChanged();
        }
        
        protected override void UpdateDescription()
        {
            // Takes the first range in array order whose max is at least the value, so ranges need
            // ascending maxima to pick the tightest one; a value above every max gives an empty
            // description.
            for (int i = 0; i < _draft.modifierRanges.Length; i++)
            {
                if (_modifierValue <= _draft.modifierRanges[i].modifierMax)
                {
                    _modifierDescription = LEManager.Get(_draft.modifierRanges[i].descriptionTranslationKey);
                    return;
                }
            }

            _modifierDescription = "";
        }
    }
}
