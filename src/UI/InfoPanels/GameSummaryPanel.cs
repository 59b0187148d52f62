/*
 * Shows the end-of-game summary: a heading for the fail reason, four statistics, the transmission
 * log, and buttons for feedback, returning to the menu and quitting. Awake registers the panel as
 * a dialogue function library, creates the four stat elements once and hides the panel. ShowPanel
 * later fills the labels, which reactivates the panel. It then runs a timed sequence that blurs
 * the scene, fades in the main group with the lose sound, and finally prints the saved
 * transmission log while the sub groups fade in. OnDestroy removes the button listeners that Awake
 * adds.
 */
using System;
using Controllers;
using Controllers.Time;
using Core.Configs;
using DialogueSystem.Runtime.Core;
using DialogueSystem.Runtime.Core.UI;
using DialogueSystem.Runtime.Core.UI.Text;
using DG.Tweening;
using Gameplay.Immigrants;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using ZenjectExtensions.Installers;
using TMPro;
using Language;
using Object = UnityEngine.Object;
using Gameplay;

namespace UI.InfoPanels
{
   public class GameSummaryPanel : MonoBehaviour
   {
      [SerializeField]
      private StatsElementPanel statsElementPrefab;
      [SerializeField]
      private RectTransform statsElementsParent;
      [SerializeField]
      private DialoguePanel transmissionPanel;
      [SerializeField]
      private Button sendFeedbackBtn;
      [SerializeField]
      private Button exitToMenuButton;
      [SerializeField]
      private Button quitBtn;
      [SerializeField]
      private TextMeshProUGUI mainLabel;
      [SerializeField]
      private TextMeshProUGUI subLabel;
      [SerializeField]
      private BlockCameraArea blockCameraArea;
      [SerializeField]
      private CanvasGroup mainCanvasGroup;
      [SerializeField]
      private CanvasGroup[] subCanvasGroups;
      [SerializeField]
      private Blur blur;

      /// <summary>
      /// Created once in Awake and reused each time the summary is shown.
      /// </summary>
      private StatsElementPanel _killedInfectedElement;
      private StatsElementPanel _daysSurvivedElement;
      private StatsElementPanel _resourcesScavengedElement;
      private StatsElementPanel _survivorsTakenElement;
   
      private static string ZoneFallenText => "Code.gameSummary.infoPanel.zoneFallen".Get();

      private DialogueManager _dialogueManager;
      private DeadCharactersController      _deadCharactersController;
      private Gameplay.Units.Workers.WorkSystem.AreaWorkSystem.AreaWorkController _areaWorkController;
      private BuildingsController _buildingsController;
      private CompanyWebsitesConfig _companyWebsitesConfig;
      private EscMenuCanvas _escapeMenuCanvas;
      private MusicSystemController _musicSystemController;
   
      [Inject]
      private ImmigrantsController _immigrantsController;

      [Inject]
      private void Construct(DialogueManager dialogueManager, 
         DeadCharactersController deadCharactersController,
         Gameplay.Units.Workers.WorkSystem.AreaWorkSystem.AreaWorkController areaWorkController, 
         BuildingsController buildingsController, 
         CompanyWebsitesConfig companyWebsitesConfig, 
         EscMenuCanvas escapeMenuWindow,
         MusicSystemController musicSystemController)
      {
         _dialogueManager = dialogueManager;
         _deadCharactersController = deadCharactersController;
         _areaWorkController = areaWorkController;
         _buildingsController = buildingsController;
         _companyWebsitesConfig = companyWebsitesConfig;
         _escapeMenuCanvas = escapeMenuWindow;
         _musicSystemController = musicSystemController;
      }

      private void Awake()
      {
         sendFeedbackBtn.onClick.AddListener(OpenForm);
         exitToMenuButton.onClick.AddListener(ExitToMainMenu);
         quitBtn.onClick.AddListener(HandleGameQuit);
      
         // This needs _dialogueManager, so Construct has to run before Awake.
         _dialogueManager.AddFunctionLibrary(this);

         // Each Instantiate appends a new last child to the parent, so this order sets the sibling
         // order: days, survivors, infected killed, resources.
         _daysSurvivedElement = Instantiate(statsElementPrefab, statsElementsParent);
         _survivorsTakenElement = Instantiate(statsElementPrefab, statsElementsParent);
         _killedInfectedElement = Instantiate(statsElementPrefab, statsElementsParent);
         _resourcesScavengedElement = Instantiate(statsElementPrefab, statsElementsParent);
      
         // The panel starts hidden, and SetupPanel reactivates it when a game ends.
         gameObject.SetActive(false);
      }

      private void OnDestroy()
      {
         sendFeedbackBtn.onClick.RemoveListener(OpenForm);
         exitToMenuButton.onClick.RemoveListener(ExitToMainMenu);
         quitBtn.onClick.RemoveListener(HandleGameQuit);
      }

      public void ShowPanel(GameOverController.FailReason failReason)
      {
         GameInput.CursorsManager.SelectDefaultCursor();
      
         SetupPanel(failReason);
         
         // Everything starts transparent so the sequence below controls when each part appears.
         mainCanvasGroup.alpha = 0f;
         foreach (CanvasGroup t in subCanvasGroups)
         {
            t.alpha = 0f;
         }

         // Timeline: the blur happens at 0 s, the main panel fade begins at 1 s and lasts 0.75 s,
         // and the log printing and sub group fades start at 1.75 s.
         Sequence pop = DOTween.Sequence();
         pop.AppendCallback(MakeBlur);
         pop.AppendInterval(1f);
         pop.AppendCallback(ShowMainPanel);
         pop.AppendInterval(0.75f);
         pop.AppendCallback(OnMainPanelShown);
      }

      private void ShowMainPanel()
      {
         _musicSystemController.PlayLoseSound();
         mainCanvasGroup.DOFade(1, 0.75f);
      }

      private void MakeBlur()
      {
         blur.MakeBlur();
      }

      private void SetupPanel(GameOverController.FailReason failReason)
      {
         SetSubText(failReason);

         _daysSurvivedElement.SetNumberLabel(TimeController.Day);
         _daysSurvivedElement.SetDescriptionLabel("Code.gameSummary.infoPanel.daysSurvived".Get());

         _survivorsTakenElement.SetNumberLabel(_immigrantsController.ImmigrantsTaken);
         _survivorsTakenElement.SetDescriptionLabel("Code.gameSummary.infoPanel.survivorsTaken".Get());

         _killedInfectedElement.SetNumberLabel(_deadCharactersController.deadInfected);
         _killedInfectedElement.SetDescriptionLabel("Code.gameSummary.infoPanel.infectedKilled".Get());

         // Scavenged resources are the sum of what area workers gathered and what buildings found.
         // For example, 120 plus 35 shows 155.
         float totalResources = _areaWorkController.GatheredResources + BuildingsStats.FoundedResources;
         _resourcesScavengedElement.SetNumberLabel(totalResources);
         _resourcesScavengedElement.SetDescriptionLabel("Code.gameSummary.infoPanel.resourcesScavenged".Get());

         // The panel is activated here and the transmission panel cleared, so a previous log is
         // not shown before OnMainPanelShown prints the saved one.
         gameObject.SetActive(true);
         transmissionPanel.Clear();
      }

      private void OnMainPanelShown()
      {
         // Prints the log kept in the save data, once the main panel has finished fading in.
         transmissionPanel.TextPrinter.Print(SaveHandler.SaveData.TransmissionLog.GetAsText(), 1, false);
         foreach (CanvasGroup t in subCanvasGroups)
         {
            t.DOFade(1, 0.25f);
         }
      }

      private void SetSubText(GameOverController.FailReason failReason)
      {
         // Reasons outside these three cases leave both labels with the text they already had.
         switch (failReason)
         {
            case GameOverController.FailReason.AllDead:
               mainLabel.text = ZoneFallenText;
               subLabel.text = "Code.gameSummary.infoPanel.zoneFallen.allCitizensDied".Get();
               break;
         
            case GameOverController.FailReason.HqFallen:
               mainLabel.text = ZoneFallenText;
               subLabel.text = "Code.gameSummary.infoPanel.zoneFallen.HqDestroyed".Get();
               break;
         
            // This reason has no sub text, so the sub label is emptied rather than keeping its
            // previous text.
            case GameOverController.FailReason.EndOfPreAlpha:
               mainLabel.text = "Code.gameSummary.infoPanel.finishPreAlpha".Get();
               subLabel.text = string.Empty;
               break;
         }
      }

      private void OpenForm()
      {
         // Besides opening the configured survey address, the click is reported to analytics with
         // the summary screen as its source.
         Application.OpenURL(_companyWebsitesConfig.Survey);
         AnalyticsHandler.Instance.Send("SEND_FEEDBACK_CLICKED", "SUMMARY");
      }

      private void ExitToMainMenu()
      {
         LogPrinter.PrintLog($"Exit to the main menu");
         ScenesManager.GoToMenu(true);
      }
   
      private void HandleGameQuit()
      {
         ApplicationUtility.QuitGame();
      }
   }
}
