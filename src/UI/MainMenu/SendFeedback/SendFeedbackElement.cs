/*
 * Drives the feedback popup. On Start it resets the button, waits startDelay and slides the group
 * in to local x 150, then starts a countdown and activates the button. The countdown runs only
 * while the button is not highlighted, and it restarts at existTime whenever the pointer leaves. A
 * click opens the survey link from the config passed to SetCompanyWebsiteConfig and sends an
 * analytics event.
 */
using System.Collections;
using Core.Configs;
using DG.Tweening;
using UnityEngine;
using ZenjectExtensions.Installers;

namespace UI.MainMenu.SendFeedback
{
  public class SendFeedbackElement : MonoBehaviour
  {
    [SerializeField] 
    private RectTransform movableGroup;
    [SerializeField] 
    private SendFeedbackButton sendFeedbackButton;

    [SerializeField]
    private float startDelay;
    [SerializeField] 
    private float showTime;
    [SerializeField] 
    private float hideTime;
    [SerializeField] 
    private float existTime;
    
    private const float ShowXValue = 150f;
    private const float HideXValue = -150f;

    private float _timer;
    private bool _timerHasSet;
    
    /// <summary>
    /// Must be set through SetCompanyWebsiteConfig before the button is clicked, because OpenURL
    /// reads its Survey value.
    /// </summary>
    private CompanyWebsitesConfig _companyWebsitesConfig;


    private void Start()
    {
      sendFeedbackButton.ResetButton();
      sendFeedbackButton.OnPointerExited += SetTimer;
      sendFeedbackButton.OnButtonClicked += OpenURL;
      StartCoroutine(ShowElement());
    }

    private void OpenURL()
    {
      Application.OpenURL(_companyWebsitesConfig.Survey);
      
      // The event context tells apart clicks from the in-game escape menu and from the main menu.
      AnalyticsHandler.Instance.Send("SEND_FEEDBACK_CLICKED", ScenesManager.IsGameSceneActive ? "ESC_MENU" : "MAIN_MENU");
    }

    private void Update()
    {
      // Pausing while highlighted keeps hovering from running the timer out. For example, an
      // existTime of 5 only counts down during frames when the button is not highlighted.
      if (_timerHasSet && !sendFeedbackButton.IsHighlighted)
      {
        _timer -= Time.deltaTime;

        if (_timer <= 0)
        {
          _timerHasSet = false;
        }
      }
    }

    private IEnumerator ShowElement()
    {
      yield return new WaitForSeconds(startDelay);
      movableGroup.DOLocalMoveX(ShowXValue, showTime).OnComplete(() =>
      {
        SetTimer();
        sendFeedbackButton.ActivateButton();
      });
    }

    private void SetTimer()
    {
      _timer = existTime;
      _timerHasSet = true;
    }

    private void HideElement()
    {
      sendFeedbackButton.HideButton(() =>
      {
        movableGroup.DOLocalMoveX(HideXValue, hideTime);
      });
    }
    
    public void SetCompanyWebsiteConfig(CompanyWebsitesConfig companyWebsitesConfig)
    {
      _companyWebsitesConfig = companyWebsitesConfig;
    }
  }
}
