/*
 * Connects a hamburger button to the injected escape-menu switcher. Construct must run before
 * Start adds the listener, and OnDestroy removes the same method group again.
 */
using Controllers;
using UITools;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class HamburgerMenuCanvas : HiddenUIObject
{
    [SerializeField] private Button hamburgerBtn;
    private EscMenuSwitcher _escMenuSwitcher;

    [Inject]
    private void Construct(EscMenuSwitcher escMenuSwitcher)
    {
        _escMenuSwitcher = escMenuSwitcher;
    }

    private void Start()
    {
        hamburgerBtn.onClick.AddListener(_escMenuSwitcher.SwitchToEscMenu);
    }

    private void OnDestroy()
    {
        hamburgerBtn.onClick.RemoveListener(_escMenuSwitcher.SwitchToEscMenu);
    }
}
