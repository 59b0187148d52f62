/*
 * A panel that the hamburger button or the UICancel input closes. While it is active, Update polls
 * the Rewired player each frame. Hide clears the static Activated flag and tells the menu canvas
 * to show its panel and handle a closed child panel.
 */
using Rewired;
using UI.EscMenu;
using UITools;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class FreeGamePanel : UIObject
{
    [SerializeField]
    private CityFinderView _cityFinderView;
    [SerializeField]
    private Button hamburgerBtn;

    private StartGameButton _startGameButton;
    [Inject]
    private MenuCanvas _menuCanvas;
    private const int PlayerId = 0;
    private Player _player;

    /// <summary>
    /// Static, so the flag is shared by all instances and Update does nothing until some other code
    /// sets it true.
    /// </summary>
    public static bool Activated;

    public CityFinderView CityFinderView => _cityFinderView;

    protected override void Init()
    {
        base.Init();

        hamburgerBtn.onClick.AddListener(Hide);

        // If Rewired is not ready yet, the player is looked up later in Update.
        if (ReInput.isReady)
        {
            _player = ReInput.players.GetPlayer(PlayerId);
        }
    }

    void Hide()
    {
        Activated = false;
        _menuCanvas.ShowPanel();
        _menuCanvas.OnChildPanelClose();
    }

    void Update()
    {
        if (!Activated) return;

        // Retries the lookup each frame while active until Rewired is ready.
        if (ReInput.isReady && _player == null)
        {
            _player = ReInput.players.GetPlayer(PlayerId);
        }

        if(ReInput.isReady && _player.GetButtonDown("UICancel"))
        {
            Hide();
        }

    }
}
