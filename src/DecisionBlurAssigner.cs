/*
 * Ties a blur overlay to the decision popup, applying the blur when the popup shows and hiding it
 * when the popup hides; wired in Awake and unwired in OnDestroy.
 */
using DecisionPopup;
using UnityEngine;

public class DecisionBlurAssigner : MonoBehaviour
{
    [SerializeField] private UI.Blur blur;
    [SerializeField] private DecisionPopupController decisionPopupController;

    private void Awake()
    {
        decisionPopupController.OnShow += blur.MakeBlur;
        decisionPopupController.OnHide += blur.Hide;
    }

    private void OnDestroy()
    {
        decisionPopupController.OnShow -= blur.MakeBlur;
        decisionPopupController.OnHide -= blur.Hide;
    }
}
