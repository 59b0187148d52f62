/*
 * Presents an analytics consent prompt and reports the player's choice through ConsentResult.
 * Accept reports true, decline reports false, and the panel hides itself after either. Click
 * handlers are attached in OnEnable and removed in OnDisable, so the buttons respond only while
 * this component is enabled, and any missing button reference is skipped. The policy button opens
 * the analytics service's privacy URL and leaves the prompt open. The panel starts hidden from
 * Awake and appears only when Show is called.
 */
using System;
using UITools;
using Unity.Services.Analytics;
using UnityEngine;

public class AnalyticsConsentUI : MonoBehaviour
{
    [SerializeField] private GameObject container;
    [SerializeField] private EventTriggerComponent acceptBtn;
    [SerializeField] private EventTriggerComponent declineBtn;
    [SerializeField] private EventTriggerComponent policyBtn;

    /// <summary>
    /// Raised before the container hides: true for accept, false for decline.
    /// </summary>
    public event Action<bool> ConsentResult;

    private void Awake()
    {
        Hide();
    }

    private void OnEnable()
    {
        
        if (acceptBtn != null)
        {
            acceptBtn.OnPointerClickAction += OnAccept;
        }

        if (declineBtn != null)
        {
            declineBtn.OnPointerClickAction += OnDecline;
        }
        
        
        if (policyBtn != null)
        {
            policyBtn.OnPointerClickAction += ShowPolicy;
        }
    }

    public void Show()
    {
        container.SetActive(true);
    }
    
    private void OnAccept(UnityEngine.EventSystems.PointerEventData data)
    {
        ConsentResult?.Invoke(true);
        Hide();
    }

    private void OnDecline(UnityEngine.EventSystems.PointerEventData data)
    {
        ConsentResult?.Invoke(false);
        Hide();
    }

    private void ShowPolicy(UnityEngine.EventSystems.PointerEventData data)
    {
        Application.OpenURL(AnalyticsService.Instance.PrivacyUrl);
    }

    private void Hide()
    {
        container.SetActive(false);
    }

    private void OnDisable()
    {
        if (acceptBtn != null)
        {
            acceptBtn.OnPointerClickAction -= OnAccept;
        }

        if (declineBtn != null)
        {
            declineBtn.OnPointerClickAction -= OnDecline;
        }
        
        if (policyBtn != null)
        {
            policyBtn.OnPointerClickAction -= ShowPolicy;
        }
    }
}
