/*
 * UI row for one modifier id, built over the controller's shared modifier list. It sums all
 * stacked instances with that id into one signed percent figure, a "Nx" description and the
 * longest remaining time in hours. It hides itself when no instance exists or the sum is zero.
 * UpdateModifierView subscribes to each matching instance, and ClearView must run before a list
 * change to remove those handlers.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Gameplay.Mood
{
    public class MoodModifierView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _modifierLabel;
        
        private string _modifierValue;
        private string _description;
        private string _remainingTime;
        
        private List<MoodModifier> _moodModifiers;
        private string _myModifierId;

        /// <summary>
        /// Stores a reference to the live list, not a copy, so later additions are visible.
        /// </summary>
        public void Initialize(List<MoodModifier> modifiers, string modifierId)
        {
            _moodModifiers = modifiers;
            _myModifierId = modifierId;
        }

        /// <summary>
        /// Clears first so handlers are not added twice to instances that were already subscribed.
        /// </summary>
        public void UpdateModifierView()
        {
            ClearView();
            
            int value = 0;
            string description = "";

            for (int i = 0; i < _moodModifiers.Count; i++)
            {
                if (_moodModifiers[i].MoodModifierId == _myModifierId)
                {
                    value++;
                    description = _moodModifiers[i].ModifierDescription;
                    
                    _moodModifiers[i].OnDurationChanged += UpdateRemainingTime;
                    _moodModifiers[i].OnModifierChanged += UpdateValue;
                }
                
                
            }

            if (value == 0)
            {
                gameObject.SetActive(false);
                return;
            }
            
            gameObject.SetActive(true);
            
            UpdateValue();
            
            // Example: three matching instances show "3x" plus the last matching instance's
            // description.
            _description = value > 1 ? $"{value}x {description}" : description;
            
            UpdateRemainingTime();
        }

        public void ClearView()
        {
            if (_moodModifiers == null)
                return;
            
            for (int i = 0; i < _moodModifiers.Count; i++)
            {
                if (_moodModifiers[i].MoodModifierId == _myModifierId)
                {
                    _moodModifiers[i].OnDurationChanged -= UpdateRemainingTime;
                    _moodModifiers[i].OnModifierChanged -= UpdateValue;
                }
                
                
            }
        }

        /// <summary>
        /// Positive sums are rounded up and negative ones down, so 2.3 shows "+3" and -2.3 shows
        /// -3.
        /// </summary>
        private void UpdateValue()
        {
            float valueFloat = 0f;

            for (int i = 0; i < _moodModifiers.Count; i++)
            {
                if (_moodModifiers[i].MoodModifierId == _myModifierId)
                    valueFloat += _moodModifiers[i].ModifierValue;
            }

            if (valueFloat == 0)
            {
                gameObject.SetActive(false);
                return;
            }
                
            gameObject.SetActive(true);
            
            if (valueFloat > 0)
            {
                _modifierValue = "+" + NumbersContainer.GetNumberAsString(Mathf.CeilToInt(valueFloat));
                _modifierLabel.color = Color.green;
            }
            else
            {
                _modifierValue = "" + NumbersContainer.GetNumberAsString(Mathf.FloorToInt(valueFloat));
                _modifierLabel.color = Color.red;
            }
            
            UpdateLabel();
        }

        /// <summary>
        /// Shows the longest remaining time among stacked instances. For example, 3.2 and 1.5 show
        /// "(4H)". Permanent or expired modifiers show nothing.
        /// </summary>
        private void UpdateRemainingTime()
        {
            float remainingTime = 0;
            
            for (int i = 0; i < _moodModifiers.Count; i++)
            {
                if (_moodModifiers[i].MoodModifierId == _myModifierId && _moodModifiers[i].RemainingTime > remainingTime)
                    remainingTime = _moodModifiers[i].RemainingTime;
            }
            
            if(remainingTime > 0)
                _remainingTime = $"({NumbersContainer.GetNumberAsString(Mathf.CeilToInt(remainingTime))}H)";
            else
                _remainingTime = "";
            
            UpdateLabel();
        }

        /// <summary>
        /// Combines the cached value, description and time. Each update method refreshes its own
        /// part and then calls this.
        /// </summary>
        private void UpdateLabel()
        {
            _modifierLabel.text = $"{_modifierValue}% {_description} {_remainingTime}";
        }
    }
}
