/*
 * Groups the radio button and dialogue cloud animators behind simple calls used by the
 * transmission canvas.
 */
using UnityEngine;

namespace TransmissionSystem.UI
{
    public class TransmissionCanvasAnimator : MonoBehaviour
    {
        [SerializeField] private RadioButtonAnimator radioButtonAnimator;
        [SerializeField] private DialogueCloudAnimator dialogueCloudAnimator;

        public DialogueCloudAnimator CloudAnimator => dialogueCloudAnimator;

        public void ShowPulsation()
        {
            radioButtonAnimator.PlayPulseAnim();
        }

        public void ShowCloudAnim()
        {
            // Reset is called before every show animation, so each cloud show starts from the
            // animator's reset state.
            dialogueCloudAnimator.Reset();
            dialogueCloudAnimator.PlayShowAnim();
        }

        public void HideCloudMessage()
        {
            dialogueCloudAnimator.PlayHideAnim();
        }
    }
}
