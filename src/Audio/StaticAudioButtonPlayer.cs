/*
 * Attaches FMOD UI sounds to a Button on the same GameObject. A click plays the base class's
 * EventPath, and pointer entry plays HighlightEventPath when shouldPlayHighlight is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Audio
{
    public class StaticAudioButtonPlayer : StaticAudioPlayerBase, IPointerEnterHandler
    {
        [SerializeField] ButtonAudioType buttonAudioType;
        [SerializeField] bool shouldPlayHighlight;
        
        Button _button;
        
        void Awake()
        {
            // SetupPath runs first so the paths are set from buttonAudioType before any handler
            // fires.
            SetupPath(buttonAudioType);
            _button = GetComponent<Button>();
            _button.onClick.AddListener( HandleButtonClick);
        }

        void OnDestroy()
        {
            _button.onClick.RemoveListener(HandleButtonClick);
        }
        
        public void HandleButtonClick()
        {
            // Clicks are silent in Unity audio mode, while the highlight sound below has no such
            // check.
            if (FmodHelper.UnityAudioDisabled)
            {
                FmodHelper.PlayOneShot(EventPath, default);
            }
        }
        
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!shouldPlayHighlight)
            {
                return;
            }
            
            FmodHelper.PlayOneShot(HighlightEventPath, default);
        }
    }
}
