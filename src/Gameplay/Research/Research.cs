/*
 * Represents one research entry: it wraps its read-only data, tracks accumulated research time,
 * its current state and a paid flag, and reports changes through events. AddResearchProgress adds
 * time through SetResearchTime, so listeners of OnResearchUpdated see every step. The click
 * handlers only raise events carrying this entry's ID, leaving the reaction to subscribers.
 */
using System;

namespace Gameplay.Research
{
    public class Research
    {
        /// <summary>
        /// Raised by AddResearchProgress once accumulated time reaches the data's total time.
        /// </summary>
        public event Action<ResearchID> OnCompleted;
        public event Action<ResearchID> OnResearchClicked;
        public event Action<ResearchID> OnResearchButtonClicked;
        public event Action<ResearchID> OnCancelClicked;
        public event Action<ResearchStates> OnResearchStateChanged;
        /// <summary>
        /// Carries the current research time first and the total research time second.
        /// </summary>
        public event Action<float, float> OnResearchUpdated;

        private readonly ResearchData _data;

        private float _currentResearchTime;
        public float CurrentResearchTime => _currentResearchTime;
        private ResearchStates _researchState;
        public ResearchStates ResearchState => _researchState;
        /// <summary>
        /// Assigned from outside; nothing in this class reads it.
        /// </summary>
        public ResearchGroup Group { get; set; }
        private bool _wasPayed;
        public bool WasPayed => _wasPayed;
        /// <summary>
        /// Time starts at zero and the state comes from the data's initial state.
        /// </summary>
        public Research(ResearchData data)
        {
            _data = data;
            _currentResearchTime = 0f;
            _researchState = data.InitialState;
        }

        /// <summary>
        /// Returns the completed fraction. For example, with a total of 10, a time of 4 and a
        /// progress of 3, the time becomes 7 and the result is 0.7. When the time reaches or passes
        /// the total, OnCompleted fires and the result is 0 rather than 1.
        /// </summary>
        public float AddResearchProgress(float progress)
        {
            SetResearchTime(_currentResearchTime + progress);
            if (_currentResearchTime >= _data.TotalResearchTime)
            {
                OnCompleted?.Invoke(_data.Research);
                return 0f;
            }
            return _currentResearchTime / _data.TotalResearchTime;
        }

        public ResearchID GetID()
        {
            return _data.Research;
        }

        /// <summary>
        /// Moving into being_researched also sets the paid flag. Other states leave the flag
        /// unchanged, so it stays set after research stops.
        /// </summary>
        public void SetState(ResearchStates newState)
        {
            _researchState = newState;
            if (newState.Equals(ResearchStates.being_researched))
            {
                SetPayedState(true);
            }
            OnResearchStateChanged?.Invoke(newState);
        }
        
        public void SetPayedState(bool state)
        {
            _wasPayed = state;
        }

        public ResearchData GetResearchData() => _data;

        public void HandleResearchButtonClick()
        {
            OnResearchButtonClicked?.Invoke(_data.Research);
        }
        
        public void HandleClick()
        {
            OnResearchClicked?.Invoke(_data.Research);
        }

        public void HandleCancelClick()
        {
            OnCancelClicked?.Invoke(_data.Research);
        }

        /// <summary>
        /// Overwrites the time rather than adding to it, then reports the new time together with
        /// the total.
        /// </summary>
        public void SetResearchTime(float progress)
        {
            _currentResearchTime = progress;
            OnResearchUpdated?.Invoke(_currentResearchTime, _data.TotalResearchTime);
        }
    }
}
