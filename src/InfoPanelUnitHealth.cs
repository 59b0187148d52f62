/*
 * Shows one unit's health as an icon with a damage overlay that fills further as health drops. Set
 * binds to a Health object, first unsubscribing from any previously bound one, and redraws at
 * once. Each later health event redraws the overlay, and the subscription is dropped when the unit
 * dies.
 */
using Gameplay.Units;
using UnityEngine;
using UnityEngine.UI;

public class InfoPanelUnitHealth : MonoBehaviour
{
    [SerializeField] private Image baseIcon;
    [SerializeField] private Image damagedIcon;

    private Health _health;

    public void Set(Health health, Sprite icon)
    {
        if (_health != health)
        {
            if (_health != null)
            {
                Clear();
            }

            SetUnitIcon(icon);

            _health = health;
            _health.OnHealthUpdated += OnHealthUpdated;
        }

        // This also runs when the same Health is passed again, so a repeated Set still redraws.
        OnHealthUpdated();
    }

    private void OnHealthUpdated()
    {
        FillDamagedIcon(_health.GetHealthAmount01());
        if (_health.IsDead())
        {
            Clear();
        }
    }

    private void SetUnitIcon(Sprite icon)
    {
        if (baseIcon.sprite == icon)
        {
            return;
        }

        SetBaseIcon(icon);
        SetDamagedIcon(icon);
    }

    private void SetBaseIcon(Sprite icon)
    {
        baseIcon.sprite = icon;
    }

    private void SetDamagedIcon(Sprite icon)
    {
        damagedIcon.sprite = icon;
    }

    private void FillDamagedIcon(float fillAmount)
    {
        // Zero health hides the whole element instead of showing a full overlay.
        if (fillAmount == 0f)
        {
            SetActiveState(false);
            return;
        }

        // For example, 0.75 health leaves 0.25 of the damaged icon filled.
        damagedIcon.fillAmount = 1f - fillAmount;
    }

    private void Clear()
    {
        _health.OnHealthUpdated -= OnHealthUpdated;
        damagedIcon.fillAmount = 0f; // no damage
    }

    public void SetActiveState(bool active)
    {
        gameObject.SetActive(active);
    }
}
