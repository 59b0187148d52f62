/*
 * Shows a health bar in an info panel, either as a plain label or bound to a Health object whose
 * updates refresh it until OnPanelClose unsubscribes.
 */
using Gameplay.Units;
using UnityEngine;
using Language;

namespace UI.InfoPanels
{
   public class HPPanel : MonoBehaviour
   {
      [SerializeField]
      private ProgressBarTextValue hPBar;

      private Gameplay.Units.Health _displayedHealth;
      
      private const string structuralIntegrityKey = "Code.infoPanels.label.structuralIntegrity";
      private string structuralIntegrityText;

      public void Awake()
      {
         structuralIntegrityText = structuralIntegrityKey.Get();
      }

      public void ShowModule(string progressBarLabel)
      {
         hPBar.SetName(progressBarLabel);
      }

      /// <summary>
      /// Sets the structural integrity label cached in Awake, then draws the current values right
      /// away.
      /// </summary>
      public void ShowModule(Gameplay.Units.Health owner)
      {
         _displayedHealth = owner;
         _displayedHealth.OnHealthUpdated += RefreshModule;

         hPBar.SetName(structuralIntegrityText + ":");
         RefreshModule();
      }

      public void OnPanelClose()
      {
         if (_displayedHealth != null)
         {
            _displayedHealth.OnHealthUpdated -= RefreshModule;
            _displayedHealth = null;
         }
      }

      /// <summary>
      /// Values are floored before display, so 37.8 of 100.4 shows as 37 and 100.
      /// </summary>
      private void RefreshModule()
      {
         if (_displayedHealth != null)
         {
            hPBar.SetProgressLabel(Mathf.Floor(_displayedHealth.Hp), Mathf.Floor(_displayedHealth.GetMaxHealth()));
         }
      }
   }
}
