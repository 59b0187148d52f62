/*
 * Tweens a map icon's transform to world Y 0 over 0.15 seconds while the expedition view is
 * active. When the view is inactive, it tweens back to the icon's default height over 0.1 seconds.
 * _changed records which of the two positions was last applied.
 */
using DG.Tweening;
using Expedition;
using UI.MapIcons;
using UnityEngine;

[RequireComponent(typeof(PoiMapIcon))]
public class PoiIconExpeditonViewChanger : MonoBehaviour
{
    private PoiMapIcon poiIcon;

    private bool _changed;

    private void Awake()
    {
        poiIcon = GetComponent<PoiMapIcon>();
    }


    private void OnEnable()
    {
        // On enable, reapplies the view state only when the recorded state differs from it, for
        // example when the view is active but _changed is false, which catches changes made while
        // the icon was disabled.
        if (ExpeditionView.Active == false && _changed || ExpeditionView.Active && _changed == false)
            OnExpeditionViewStateChanged(ExpeditionView.Active);

        ExpeditionView.OnActiveChanged += OnExpeditionViewStateChanged;
    }

    private void OnDisable() => 
        ExpeditionView.OnActiveChanged -= OnExpeditionViewStateChanged;

    private void OnExpeditionViewStateChanged(bool active)
    {
        if (active)
        {
            transform.DOMoveY(0, .15f, false);
            _changed = true;
        }
        else
        {
            transform.DOMoveY(poiIcon.DefaultPosY, .1f, false);
            _changed = false;
        }
    }
}
