/*
 * One mood modifier instance, keyed by an id. Timed modifiers decay linearly to zero over their
 * duration, and a duration of 0 or less makes a modifier permanent. MoodController calls
 * SubtractTime each game hour, reads ModifierValue, and removes the modifier once IsExpired is
 * true. OnModifierChanged drives mood recalculation and OnDurationChanged drives the UI.
 * Subclasses can override InitializeModifier, UpdateDescription and Dispose.
 */
using System;
using Controllers.Time;

namespace Gameplay.Mood
{
    public class MoodModifier : IDisposable
    {
        private string _moodModifier;
        private float _durationTime;
        private float _remainingTime;
        private bool _isIndefinite;
        
        private float _initialModifierValue;
        protected float _modifierValue;
        protected string _modifierDescription;

        public string MoodModifierId => _moodModifier;
        public float InitialModifierValue => _initialModifierValue;
        public float DurationTime => _durationTime;
        public float RemainingTime => _remainingTime;
        public float ModifierValue => _modifierValue;
        public string ModifierDescription => _modifierDescription;

        public event Action OnModifierChanged;
        public event Action OnDurationChanged;

        public virtual void InitializeModifier(string moodModifier, float durationTime, float remainingTime,
            float initialValue, float currentValue, string initialDescription)
        {
            _moodModifier = moodModifier;
            _durationTime = durationTime;
            _remainingTime = remainingTime;
            _initialModifierValue = initialValue;
            _modifierValue = currentValue;
            _modifierDescription = initialDescription;
            // A permanent modifier is never aged or expired, and keeps its value.
            _isIndefinite = durationTime <= 0;
            
            UpdateDescription();
        }

        public bool IsExpired()
        {
            if (!_isIndefinite)
            {
                if (_remainingTime <= 0)
                    return true;                
            }
            return false;
        }
        
        public void SubtractTime(float timeGTS)
        {
            if (_isIndefinite)
                return;
            
            // Converts gameplay seconds into hours. For example, 50 s with a 1200 s day is 1 hour.
            _remainingTime -= timeGTS/ (TimeController.DayLengthInSeconds / 24f);


            // Example: duration 10, initial -20, remaining 5 gives -10. The value reaches 0 as
            // time runs out and goes past 0 if time overshoots.
            _modifierValue = _remainingTime / _durationTime * _initialModifierValue;
            InvokeModifierChanged();
            
            OnDurationChanged?.Invoke();
        }

        public virtual void Dispose()
        {
        }

        protected void InvokeModifierChanged()
        {
            OnModifierChanged?.Invoke();
        }

        /// <summary>
        /// Hook called at the end of initialization. The base version does nothing.
        /// </summary>
        protected virtual void UpdateDescription()
        {
            return;
        }
    }
}
