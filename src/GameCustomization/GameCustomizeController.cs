/*
 * Shows and hides the customization screen by changing its CanvasGroup's alpha and raycast
 * blocking, so the object stays active while hidden. Show(cityName) raises OnShow before the
 * screen becomes visible; NamesSettings uses this to fill in the zone name. Hide raises OnHide
 * before hiding. The header and notice texts are translated on Start and again on each language
 * change.
 */
using System;
using Language;
using TMPro;
using UnityEngine;

namespace GameCustomization
{
    public class GameCustomizeController : MonoBehaviour
    {
        [SerializeField] private CanvasGroup group;
        [SerializeField] private TextMeshProUGUI header;
        [SerializeField] private TextMeshProUGUI workInProgress;
        public event Action<string> OnShow;
        public event Action OnHide;

        private void Start()
        {
            SetAsInvisible();
            LEManager.OnLanguageChanged += OnLanguageChanged;

            // If a language is already loaded, the texts are filled in now; otherwise they stay
            // empty until the next change event.
            if (LEManager.Instance.CurrentLaungageLoad)
            {
                OnLanguageChanged();
            }
        }

        private void OnDestroy()
        {
            LEManager.OnLanguageChanged -= OnLanguageChanged;
        }

        private void OnLanguageChanged()
        {
            header.text = LEManager.Get(HeaderTranslationText);
            workInProgress.text = LEManager.Get(WorkInProgressTranslationText);
        }

        public void Show(string cityName)
        {
            OnShow?.Invoke(cityName);
            Show();
        }

        public void Show()
        {
            group.alpha = 1;
            group.blocksRaycasts = true;
        }

        public void Hide()
        {
            OnHide?.Invoke();
            SetAsInvisible();
        }

        private void SetAsInvisible()
        {
            group.alpha = 0;
            group.blocksRaycasts = false;
        }

        private const string HeaderTranslationText = "Code.gameCustomization.header";
        private const string WorkInProgressTranslationText = "Code.gameCustomization.workInProgress";
    }
}
