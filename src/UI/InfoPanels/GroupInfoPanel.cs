/*
 * Shows details for one selected unit group: name, size, type for infected hordes, carried
 * resources, member health, vehicle integrity and status warnings. PreparePanel binds a group and
 * fills the fields. It also subscribes to the group's member count and, if there is a vehicle, to
 * the vehicle's health and death events; ClosePanel removes those subscriptions. While a group is
 * bound, Update keeps the footer address and three header warnings current. Translated label texts
 * are cached once at injection.
 */
using Language;
using UnityEngine;
using UI;
using Gameplay.Units;
using Gameplay.Vehicles;
using Zenject;

namespace UI.InfoPanels
{
   public class GroupInfoPanel : SpecificPanelInfo
   {
      [SerializeField]
      private TMPro.TextMeshProUGUI groupSizeText;
      [SerializeField]
      private TMPro.TextMeshProUGUI groupSizeLabel;
      [SerializeField]
      private TMPro.TextMeshProUGUI groupTypeText;
      [SerializeField]
      private TMPro.TextMeshProUGUI groupTypeLabel;
      [SerializeField]
      private SquadStoragePanel storagePanel;
      [SerializeField]
      private InfoPanelUnitsHealth unitsHealth;
      [SerializeField]
      private GameObject vehicleHpPanel;
      [SerializeField]
      private ProgressBarTextValue vehicleHpBar;

      private const string hordeTypeKey = "Code.infoPanels.label.groupType.horde";
      private string hordeType;
      private const string groupTypeLabelKey = "Code.infoPanels.label.hordeType";
      private string groupTypeLabelText;
      private const string groupCountKey = "Code.infoPanels.label.groupCount";
      private string groupCountText;
      private const string hordeCountKey = "Code.infoPanels.label.hordeCount";
      private string hordeCountText;

      private const string affiliationTranslationKey = "Code.GroupAffiliation.";

      private const string BuffedByAlphaTranslationKey = "Code.alphaBuff";
      private const string InsideBuildingTranslationKey = "Code.insideBuilding";
      private const string IsUndergroundTranslationKey = "Code.isUnderground";

      private const string vehicleIntegrityKey = "Code.infoPanels.label.vehicleIntegrity";

      private Group _group;
   
      /// <summary>
      /// Gameplay seconds since the last footer address refresh while the group moves.
      /// </summary>
      private float _elapsedTime;

      /// <summary>
      /// The vehicle whose health events are currently subscribed; null when none is connected.
      /// </summary>
      private Vehicle _groupsVehicle;

      [Inject]
      public void Inject(ResourcePanel.Pool resourcePanelPool)
      {
         header.SetNextTooltipId("HordePanel_NextBtn");
         header.SetPreviousTooltipId("HordePanel_PrevBtn");

         groupTypeLabelText = groupTypeLabelKey.Get();
         groupCountText = groupCountKey.Get();
         hordeType = hordeTypeKey.Get();
         hordeCountText = hordeCountKey.Get();

         vehicleHpBar.SetName(vehicleIntegrityKey.Get());

         storagePanel.InitPanel(resourcePanelPool);

         _elapsedTime = 0f;
      }

      private void Update()
      {
         // The address is recomputed at most about once per gameplay second, and only while a
         // member moves and the panel is open. For example, frames of 0.4 s reach 1.2 s on the
         // third frame and trigger a refresh; the counter then restarts at zero, dropping the
         // extra 0.2 s.
         if (_group.Movement.IsAnyCharacterMoving() && !IsPanelClose)
         {
            _elapsedTime += Controllers.Time.TimeController.GameplayDeltaTime;
            if (_elapsedTime >= 1f)
            {
               footer.SetAddress(GetAddress(_group.Movement.Position), _group.Movement.Position);
               _elapsedTime = 0f;
            }
         }

         // Warnings are re-evaluated every frame, whether or not the group is moving.
         UpdateWarningState(BuffedByAlphaTranslationKey, _group.HasLeader);
         UpdateWarningState(InsideBuildingTranslationKey, _group.IsInsideEnterable());
         UpdateWarningState(IsUndergroundTranslationKey, _group.StateMachine.InState<Gameplay.Units.States.HideState>());
      }

      /// <summary>
      /// The key serves both as the warning's id and, once translated, as its text, so the same key
      /// removes the warning when the condition turns false.
      /// </summary>
      private void UpdateWarningState(string key, bool condition)
      {
         if (condition)
         {
            header.AddWarning(key, key.Get());
         }
         else
         {
            header.RemoveWarning(key);
         }
      }

      public override void SetName(string arg0)
      {
         _group.SetGroupName(arg0);
      }

      public Group GetCurrentGroup()
      {
         return _group;
      }

      public override void ClosePanel()
      {
         base.ClosePanel();
         storagePanel.OnPanelClose();
         _group.CharactersNumberChanged -= ChangeGroupMembersNumber;

         if (_groupsVehicle != null)
         {
            DisconnectVehicle();
         }
      }

      /// <summary>
      /// Shows the new member count. At zero the handler unsubscribes itself, so later changes no
      /// longer reach this panel.
      /// </summary>
      private void ChangeGroupMembersNumber(int infectedCount)
      {
         groupSizeText.text = infectedCount.ToString();
         if (infectedCount == 0)
         {
            _group.CharactersNumberChanged -= ChangeGroupMembersNumber;
         }
      }

      internal void PreparePanel(Group group)
      {
         _group = group;
         groupSizeText.text = group.Characters.Count.ToString();
         group.CharactersNumberChanged += ChangeGroupMembersNumber;

         header.ShowModule(group.Draft.descriptionTranslationKey.Get());

         footer.SetAddress(GetAddress(_group.Movement.Position), _group.Movement.Position);
         
         unitsHealth.SetGroup(_group);

         // Infected groups get the horde heading, the horde count label and a visible type line
         // taken from the draft's translation key.
         if (group.Draft.Fraction == Fraction.Infected)
         {
            header.FillName(hordeType);
            groupSizeLabel.text = hordeCountText + ":";
            groupTypeLabel.text = groupTypeLabelText + ":";
            groupTypeText.text = group.Draft.translationKey.Get();
            groupTypeLabel.gameObject.SetActive(true);
            groupTypeText.gameObject.SetActive(true);
         }
         else
         {
            // The affiliation provider's value toward the player is appended to the key prefix,
            // and the combined key is translated.
            header.FillName((affiliationTranslationKey + group.AffiliationProvider.Get(Fraction.Player)).Get());
            groupSizeLabel.text = groupCountText + ":";
            groupTypeLabel.gameObject.SetActive(false);
            groupTypeText.gameObject.SetActive(false);
         }

         if (group.Draft.hasStoragePanel)
         {
            storagePanel.gameObject.SetActive(true);
            storagePanel.ShowModule(group.ResourcesContainer);
         }
         else
         {
            storagePanel.gameObject.SetActive(false);
         }

         // Icons are replaced only when the draft provides them; otherwise the header keeps what
         // it had.
         if (group.Draft.Icons.iconSprite != null)
         {
            header.SetIcon(group.Draft.Icons.iconSprite);
         }

         if (group.Draft.Icons.conceptSprite != null)
         {
            header.SetConceptSprite(group.Draft.Icons.conceptSprite);
         }

         // A previously connected vehicle is released before binding, so its events stop updating
         // this panel.
         if (_groupsVehicle != null)
         {
            DisconnectVehicle();
         }

         // The handler may be absent, so it is checked before asking for a vehicle.
         if (_group.VehicleHandler != null && _group.VehicleHandler.HaveVehicle())
         {
            vehicleHpPanel.gameObject.SetActive(true);
            _groupsVehicle = _group.VehicleHandler.Vehicle;
            // Shows the current integrity immediately, before any health event arrives.
            UpdateVehicleHp();
            _groupsVehicle.Health.OnHealthUpdated += UpdateVehicleHp;
            _groupsVehicle.Health.OnDeath += HandleVehicleDestruction;
         }
         else
         {
            vehicleHpPanel.gameObject.SetActive(false);
         }
      }

      private void UpdateVehicleHp()
      {
         if (_groupsVehicle != null)
         {
            vehicleHpBar.SetProgressLabel(_groupsVehicle.Health.Hp, _groupsVehicle.Health.MaxHp);
         }   
      }

      /// <summary>
      /// When the vehicle dies, its subscriptions are dropped and its bar is hidden.
      /// </summary>
      private void HandleVehicleDestruction()
      {
         DisconnectVehicle();
         vehicleHpPanel.gameObject.SetActive(false);
      }

      /// <summary>
      /// Callers check _groupsVehicle for null first, since this method dereferences it.
      /// </summary>
      private void DisconnectVehicle()
      {
         _groupsVehicle.Health.OnHealthUpdated -= UpdateVehicleHp;
         _groupsVehicle.Health.OnDeath -= HandleVehicleDestruction;
         _groupsVehicle = null;
      }
   }
}
