/*
 * Plays a radio message popup: the box grows to fit the text, holds, shrinks, and hides itself,
 * while a separate sequence fades the content in and out. `PlayAnim` sets the text, measures it
 * with `GetPreferredValues` within `defaultWidth` and `defaultHeight`, resets any running
 * sequences, and starts both tweens. The box animation takes twice `radioMessageTime` plus 0.5 s.
 * The fade takes a fixed 1.9 s (0.05 + 0.5 + 0.8 + 0.55). `SetOutlineColor` tints the outline from
 * the color config, keyed by message type.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UnitRadioPopup : MonoBehaviour
    {
        [SerializeField]
        private RectTransform rectTransformRadioMessage;
        [SerializeField]
        private CanvasGroup canvasGroupRadioMessage;
        [SerializeField]
        private Image outlineBackgroundImage;
        [SerializeField]
        private TextMeshProUGUI popupText;
        /// <summary>
        /// Width and height limits passed to `GetPreferredValues` when the popup text is measured.
        /// </summary>
        [SerializeField]
        private float defaultWidth;
        [SerializeField]
        private float defaultHeight;
        [SerializeField]
        private float radioMessageTime;

        public bool IsShowing { get; private set; }

        private Sequence _currRadioMessageSequence;
        private Sequence _currTextMessageSequence;

        private void Start()
        {
            rectTransformRadioMessage.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            _currRadioMessageSequence.Pause();
            _currRadioMessageSequence.Kill();
            _currTextMessageSequence.Pause();
            _currTextMessageSequence.Kill();
            
            rectTransformRadioMessage.DOKill();
            canvasGroupRadioMessage.DOKill();
        }

        public void PlayAnim(string radioMessageText)
        {
            popupText.text = radioMessageText;
            var textMeshProValues = popupText.GetPreferredValues(radioMessageText, defaultWidth, defaultHeight);

            // The box starts at zero width but at full text height, so it opens horizontally.
            var sizeStart = new Vector2(0, textMeshProValues.y);
            var sizeEnd = textMeshProValues;

            ResetSequences(sizeStart);
            PlayAnimSequence(sizeStart, sizeEnd);
        }

        public void SetOutlineColor(Radio.RadioMessage radioMessage)
        {
            var color = ColorsMaterialsConfig.Instance.dictionaryColors.radioMessageTypeColors[radioMessage.messageType];
            outlineBackgroundImage.color = color;
        }

        private void ResetSequences(Vector2 sizeStart)
        {
            // If a previous popup is still animating, it is killed and the current size and alpha
            // are kept, so the new size tween starts from where the old one stopped. Only an idle
            // popup snaps to the collapsed start size and zero alpha.
            if (_currRadioMessageSequence != null && _currRadioMessageSequence.IsActive())
            {
                _currRadioMessageSequence.Kill();
            }
            else
            {
                //Start radio animation position
                rectTransformRadioMessage.sizeDelta = sizeStart;
                canvasGroupRadioMessage.alpha = 0;
            }

            if (_currTextMessageSequence != null && _currTextMessageSequence.IsActive())
            {
                _currTextMessageSequence.Kill();
            }
        }

        private void PlayAnimSequence(Vector2 sizeStart, Vector2 sizeEnd)
        {
            _currRadioMessageSequence = DOTween.Sequence();
            // Activation happens inside the sequence, so the popup stays hidden until the tween
            // begins.
            _currRadioMessageSequence.AppendCallback(() => { rectTransformRadioMessage.gameObject.SetActive(true); });
            _currRadioMessageSequence.Append(rectTransformRadioMessage.DOSizeDelta(sizeEnd, radioMessageTime));
            _currRadioMessageSequence.AppendInterval(0.5f);
            _currRadioMessageSequence.Append(rectTransformRadioMessage.DOSizeDelta(sizeStart, radioMessageTime));
            _currRadioMessageSequence.AppendCallback(() => { rectTransformRadioMessage.gameObject.SetActive(false); });

            _currTextMessageSequence = DOTween.Sequence();
            // The short delay lets the box start opening before the content fades in.
            _currTextMessageSequence.AppendInterval(0.05f);
            _currTextMessageSequence.Append(canvasGroupRadioMessage.DOFade(1, 0.5f));
            _currTextMessageSequence.AppendInterval(0.8f);
            _currTextMessageSequence.Append(canvasGroupRadioMessage.DOFade(0, 0.55f));
        }
    }
}
