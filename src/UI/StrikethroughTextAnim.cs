/*
 * Animates a strikethrough across a TextMeshPro label one character at a time.
 * `StartTextAnimation` wraps the text as `<s></s>` followed by the original text and starts an
 * endless DOTween sequence. On each tick, `UpdateChar` moves the closing tag one character to the
 * right until it reaches the end, then kills the sequence.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace UI
{
	public class StrikethroughTextAnim : MonoBehaviour
	{
		[SerializeField]
		private TextMeshProUGUI taskTitle;
		[SerializeField, Range(1, 100)]
		private float strikethroughSpeed = 50f;

		private string _endStrikeSign = "</s>";
		private Sequence _updateLetterSequence;
		private bool _shouldAnimate;
		private int _currCharIndex;

		public void StartTextAnimation()
		{
			taskTitle.text = "<s>" + _endStrikeSign + taskTitle.text;
			// Index 3 is the first character after `<s>`. With the text "Ab" the label reads
			// `<s></s>Ab` (length 9). The tag then moves to index 4 and then 5, giving
			// `<s>Ab</s>`. At index 6 the test 6 < 9 - 3 fails and the sequence stops.
			_currCharIndex = 3;
			_shouldAnimate = true;

			_updateLetterSequence = DOTween.Sequence();
			_updateLetterSequence.AppendCallback(UpdateChar);
			// One character per `1 / strikethroughSpeed` seconds; the default of 50 gives 0.02 s
			// per character.
			_updateLetterSequence.AppendInterval(1 / strikethroughSpeed);
			// `-1` loops forever, so the sequence ends only through the `Kill` in `UpdateChar` or
			// in `OnDestroy`.
			_updateLetterSequence.SetLoops(-1);
		}

		private void OnDestroy()
		{
			_updateLetterSequence?.Kill();
		}

		private void UpdateChar()
		{
			if (_shouldAnimate && _currCharIndex < taskTitle.text.Length - 3)
			{
				// Every `</s>` is removed before the tag is inserted again, so the label always
				// holds a single closing tag at the new index.
				var newText = taskTitle.text.Replace(_endStrikeSign, string.Empty);
				taskTitle.text = newText.Insert(_currCharIndex, _endStrikeSign);
				_currCharIndex++;
			}
			else
			{
				_shouldAnimate = false;
				_updateLetterSequence.Kill();
			}
		}
    }
}
