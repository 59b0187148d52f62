/*
 * Pulses three circle images between a regular and a highlight colour in an endless wave, as a
 * loading indicator for the transmission log. Each circle runs its own looping DOTween sequence,
 * which is built in Awake and killed in OnDestroy.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace UI.TransmissionLogLogic
{
    public class LogLoadAnim : MonoBehaviour
    {
        [SerializeField] private Image firstCircle;
        [SerializeField] private Image secondCircle;
        [SerializeField] private Image thirdCircle;

        [SerializeField] private Color regularColor;
        [SerializeField] private Color highlightColor;

        private Sequence _firstSequence;
        private Sequence _secondSequence;
        private Sequence _thirdSequence;

        private void Awake()
        {
            _firstSequence = DOTween.Sequence();

            // The pre and post intervals add up to 0.3 s for every circle (0+0.3, 0.15+0.15,
            // 0.3+0), so all three loops last 1.2 s and stay in step, with each circle lighting
            // 0.15 s after the one before.
            CreateSequence(_firstSequence, firstCircle, 0f, 0.3f);

            _secondSequence = DOTween.Sequence();

            CreateSequence(_secondSequence, secondCircle, 0.15f, 0.15f);

            _thirdSequence = DOTween.Sequence();

            CreateSequence(_thirdSequence, thirdCircle, 0.3f, 0f);
        }

        private void CreateSequence(Sequence sequence, Image circle, float preInterval, float postInterval)
        {
            sequence.AppendInterval(preInterval);
            sequence.Append(circle.DOColor(highlightColor, 0.3f));
            sequence.AppendInterval(0.15f);
            sequence.Append(circle.DOColor(regularColor, 0.3f));
            sequence.AppendInterval(0.15f);
            sequence.AppendInterval(postInterval);
            sequence.SetLoops(-1);
        }

        /// <summary>
        /// Killing the endless sequences stops them from tweening images that are being destroyed.
        /// </summary>
        private void OnDestroy()
        {
            if (_firstSequence != null)
            {
                _firstSequence.Kill();
                _firstSequence = null;
            }

            if (_secondSequence != null)
            {
                _secondSequence.Kill();
                _secondSequence = null;
            }

            if (_thirdSequence != null)
            {
                _thirdSequence.Kill();
                _thirdSequence = null;
            }
        }
    }
}
