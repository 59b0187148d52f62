/*
 * Covers a disabled button with a replacement button, so clicking a non-interactable button plays
 * an error sound instead of doing nothing. The replacement is shown exactly when mainButton is not
 * interactable. That is checked on pointer enter and then every frame while the pointer stays over
 * this object. UpdateState is public, so other code can refresh it at any time.
 */
using FMODUnity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    public class DisabledButtonResolver : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private Button mainButton;
        [SerializeField] private Button replacementButton;

        private bool _cursorInArea = false;

        private const string EventPath = "UI/UI_Wrong";
        private string _path;

        private void Awake()
        {
            // The FMOD event path is resolved once here and reused for every click.
            _path = FmodHelper.GetEventPath(EventPath);
            
            replacementButton.gameObject.SetActive(false);
            replacementButton.onClick.AddListener(PlayNegationSound);
        }

        private void OnDestroy()
        {
            replacementButton.onClick.RemoveListener(PlayNegationSound);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Checked on enter before the per-frame checks begin, so the replacement is correct
            // from the first frame of hovering.
            UpdateState();
            
            _cursorInArea = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _cursorInArea = false;
        }

        public void UpdateState()
        { 
            replacementButton.gameObject.SetActive(!mainButton.interactable);
        }

        private void Update()
        {
            if (_cursorInArea)
            {
                UpdateState();
            }
        }

        private void PlayNegationSound()
        {
            // The one-shot sound plays only when FmodHelper.UnityAudioDisabled is true.
            if (FmodHelper.UnityAudioDisabled)
            {
                FmodHelper.PlayOneShot(_path, Vector3.zero);
            }
        }
    }
}
