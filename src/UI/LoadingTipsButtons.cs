/*
 * Links the previous and next buttons to the tips changer's manual navigation, adding the
 * listeners in Awake and removing them in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class LoadingTipsButtons : MonoBehaviour
    {
        [SerializeField] private LoadingTipsChanger tipsChanger;
        [SerializeField] private Button previousButton;
        [SerializeField] private Button nextButton;


        private void Awake()
        {
            // Delegates from the same method group compare equal, so the RemoveListener calls in
            // OnDestroy match these listeners.
            previousButton.onClick.AddListener(tipsChanger.ShowPreviousTipManually);
            nextButton.onClick.AddListener(tipsChanger.ShowNextTipManually);
        }

        private void OnDestroy()
        {
            previousButton.onClick.RemoveListener(tipsChanger.ShowPreviousTipManually);
            nextButton.onClick.RemoveListener(tipsChanger.ShowNextTipManually);
        }
    }
}
