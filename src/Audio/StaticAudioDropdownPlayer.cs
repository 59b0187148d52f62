/*
 * Plays the same FMOD click event when the dropdown opens on pointer-down and again when
 * DropdownCloseHandler reports it closed. The RequireComponent attributes make Unity add both
 * source components, so the GetComponent calls in Awake find them.
 */
using UI;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Audio
{
    [RequireComponent(typeof(EventTriggerComponent))]
    [RequireComponent(typeof(DropdownCloseHandler))]
    public class StaticAudioDropdownPlayer : StaticAudioPlayerBase
    {
        [SerializeField] ButtonAudioType buttonAudioType;
        
        EventTriggerComponent _eventTriggerComponent;
        DropdownCloseHandler _dropdownCloseHandler;

        void Awake()
        {
            // The path is set before the handlers are attached, so the first click already has it.
            SetupPath(buttonAudioType);
            _eventTriggerComponent = GetComponent<EventTriggerComponent>();
            _eventTriggerComponent.OnPointerDownAction += HandleDropdownOpen;
            _dropdownCloseHandler = GetComponent<DropdownCloseHandler>();
            _dropdownCloseHandler.OnDropdownClose += HandleDropdownClose;
        }

        void HandleDropdownOpen(PointerEventData eventData)
        {
            PlayClickSound();
        }
        
        void HandleDropdownClose()
        {
            PlayClickSound();
        }
        
        void PlayClickSound()
        {
            // In Unity audio mode neither open nor close makes a sound.
            if (FmodHelper.UnityAudioDisabled)
            {
                FmodHelper.PlayOneShot(EventPath, default);
            }
        }
    }
}
