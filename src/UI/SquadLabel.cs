/*
 * Drives one squad's entry in the squad panel. Init binds it to a Group and fills in the name,
 * member count, weapon and status icons, and the HP, ammo and fuel bars. It then keeps them
 * current by subscribing to the squad's events and to each member's ammunition and health events.
 * Members that join or leave later are subscribed or unsubscribed through the squad's add and
 * remove events, and the fuel subscription follows the squad's vehicle through OnVehicleChanged.
 * Update polls the in-building icons, the walker or vehicle icon and scavenging progress every
 * frame. Clicks select the squad after a short real-time delay, a double click also moves the
 * camera to it, and handlers stay attached until Unsubscribe is called, since the class has no
 * destroy hook of its own.
 */
using System.Collections;
using System.Collections.Generic;
using Cameras;
using Expedition;
using GameInput;
using GameInput.Interfaces;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.Equipment;
using Gameplay.Units.Orders;
using Gameplay.Units.Player;
using Gameplay.Units.States;
using Gameplay.Vehicles;
using MapOperator.Runtime.Utils.Extensions;
using ModestTree;
using ScriptableObjectScripts.UI;
using TMPro;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace UI
{
    public class SquadLabel : MonoBehaviour, IPointerClickHandler
    {
        #region Serialize fields

        /// <summary>
        /// FormerlySerializedAs lets values saved under the old field name "panelSettings" load
        /// into this field; panelData supplies the normal and selected label colors and the
        /// selected material.
        /// </summary>
        [FormerlySerializedAs("panelSettings")] [SerializeField] private SquadPanelData panelData;

        [SerializeField] private Image squadMemberIcon;
        [SerializeField] private Image squadVehicleIcon;
        [SerializeField] private Image squadStateIcon;
        [SerializeField] private Image weaponIcon;
        [SerializeField] private Image inBuildingLeftIcon;
        [SerializeField] private Image inBuildingRightIcon;
        [SerializeField] private Image hpSlider;
        [SerializeField] private Image ammoSlider;
        [SerializeField] private Image fuelSlider;
        [SerializeField] private Image scavengingSlider;
        [SerializeField] private Image label;
        [SerializeField] private Image frameImage;

        [SerializeField] private Button clickableLabel;
        [SerializeField] private Button disbandBtn;
        [SerializeField] private InputFieldSwitchComponent inputFieldSwitchComponent;
        [SerializeField] private TextMeshProUGUI emblemText;
        [SerializeField] private TextMeshProUGUI membersText;
        [SerializeField] private TextMeshProUGUI hpCount;
        [SerializeField] private TextMeshProUGUI ammoCount;

        [SerializeField] private GameObject fuelSliderObject;
        [SerializeField] private GameObject scavengingSliderObject;

        [SerializeField] private RectTransform frame;
        [SerializeField] private SquadLabelTooltips tooltips;

        /// <summary>
        /// Extra click sources: Init attaches OnPointerClick to each one, so a click on any of them
        /// acts like a click on the label itself.
        /// </summary>
        [SerializeField] private List<EventTriggerComponent> triggers;

        [SerializeField] private InputFieldHandler inputFieldHandler;

        #endregion

        #region Cache

        /// <summary>
        /// The vehicle whose Fuel.OnChangeQuantity currently has SetFuelQuantity attached, or null
        /// when no fuel subscription is held; UnsubscribePreviousVehicle detaches from this
        /// reference and clears it.
        /// </summary>
        private Vehicle _squadVehicle;
        /// <summary>
        /// One wait object is reused by every DelayedSelectSquad run; because it is real-time, the
        /// 0.2 s delay is neither stretched nor frozen by Time.timeScale.
        /// </summary>
        private WaitForSecondsRealtime _delaySelectSquadTime = new WaitForSecondsRealtime(0.2f);

        #endregion

        public Group Squad { get; private set; }
        public bool IsSelected { get; private set; }
        /// <summary>
        /// True while a DelayedSelectSquad coroutine is waiting; OnPointerClick checks it, so a
        /// burst of clicks within the delay starts only one selection.
        /// </summary>
        private bool _isSelecting;
        private SquadsController _squadsController;
        private ExpeditionGridController _expeditionGridController;

        #region Interfaces redactions

        /// <summary>
        /// Changes only the IsSelected flag and the label's look; it does not notify
        /// SquadsController.
        /// </summary>
        public void Select()
        {
            IsSelected = true;
            label.color = panelData.SelectedLabelColor;
            label.material = panelData.SelectedLabelMaterial;
        }

        public void Unselect()
        {
            IsSelected = false;
            label.color = panelData.NormalLabelColor;
            // A null material makes the Image fall back to the default UI material, which undoes
            // the selected material.
            label.material = null;
        }

        #endregion

        private void FillGroupName(string name) => inputFieldSwitchComponent.SetInputFieldText(name);

        /// <summary>
        /// Shows exactly one of the two icons: a walking group gets the squad's own icon, and any
        /// other group gets the icon from its vehicle's data. This runs in Init and on every
        /// Update, so a change between walking and riding switches the icon within a frame without
        /// needing an event.
        /// </summary>
        private void SetProperSquadVehicleIcon()
        {
            bool isWalkingGroup = Squad.VehicleHandler.IsWalkingGroup;

            squadMemberIcon.gameObject.SetActive(isWalkingGroup);
            squadVehicleIcon.gameObject.SetActive(!isWalkingGroup);

            if (isWalkingGroup)
            {
                squadMemberIcon.sprite = Squad.GetIcons().iconSprite;
                return;
            }

            squadVehicleIcon.sprite = Squad.VehicleHandler.Vehicle.Data.GroupIcons.iconSprite;
        }

        private void SetSquadStateIcon(Sprite squadStateSprite) => squadStateIcon.sprite = squadStateSprite;

        private void SetWeaponIcon(Weapon weapon) => weaponIcon.sprite = weapon.SpriteUI;

        public void Init(Group squad, KeyboardControllersManager keyboardControllersManager,
            SquadsController squadsController, ExpeditionGridController expeditionGridController)
        {
            // Squad is assigned first because every helper called below reads it.
            this.Squad = squad;
            FillGroupName(squad.GroupName);
            _squadsController = squadsController;
            _expeditionGridController = expeditionGridController;

            // The current values are all filled in before any event is subscribed; calling Init
            // again without Unsubscribe in between would attach every handler a second time.
            SetProperSquadVehicleIcon();
            
            disbandBtn.onClick.AddListener(GiveDisbandOrder);
            inputFieldSwitchComponent.OnEndEdit += UpdateGroupName;

            SetMembersQuantity(Squad.Characters.Count);
            
            // At start, the first member's weapon is shown as the squad's weapon; with no members,
            // the weapon icon and tooltip are left untouched until WeaponsHandler reports a
            // change.
            if (!Squad.Characters.IsEmpty())
            {
                OnSquadWeaponChangeHandler(Squad.Characters[0].ItemsContainer.WeaponHandler.Weapon);
            }

            OnSquadStatusChangeHandler();
            SetAmmoQuantity();
            SetHpQuantity();
            
            // The current vehicle goes through the same handler used for later changes, so the
            // fuel subscription and bar visibility are set up the same way; with _squadVehicle
            // still null, a null vehicle takes the hide-fuel branch.
            OnVehicleChanged(Squad.VehicleHandler.Vehicle);
            
            // The frame size comes only from the vehicle state at Init time; OnVehicleChanged does
            // not resize it.
            if (Squad.VehicleHandler.Vehicle == null)
            {
                frame.sizeDelta = new Vector2(60, 60);
            }

            Squad.GetOccupiedScavengable()?.GetScavengeProgress();

            Squad.StateMachine.OnStateChange += OnGroupStateChanged;
            Squad.PlayerGroupStatusHandler.OnStatusChange += OnSquadStatusChangeHandler;
            Squad.WeaponsHandler.OnWeaponChange += OnSquadWeaponChangeHandler;
            Squad.OnGroupNameChanged += FillGroupName;
            Squad.CharactersNumberChanged += SetMembersQuantity;
            Squad.VehicleHandler.OnVehicleChanged += OnVehicleChanged;
            Squad.OnCharacterAdded += OnCharacterAddedToSquad;
            Squad.OnCharacterRemoved += OnCharacterRemovedFromSquad;

            // Members present at Init are subscribed here, and members added later get the same
            // treatment through OnCharacterAdded.
            foreach (Character soldier in Squad.Characters)
            {
                SubscribeToCharacterEvents(soldier);
            }

            foreach (EventTriggerComponent eventTrigger in triggers)
            {
                eventTrigger.OnPointerClickAction += OnPointerClick;
            }

            tooltips.InitTooltips();
            inputFieldHandler.Construct(keyboardControllersManager);
        }

        /// <summary>
        /// Pushes the edited field text into the squad; the opposite direction, from squad to
        /// field, goes through OnGroupNameChanged and FillGroupName.
        /// </summary>
        private void UpdateGroupName(string obj)
        {
            Squad.SetGroupName(obj);
        }

        private void OnGroupStateChanged()
        {
            // The inactive state greys the tinted parts listed in SetColor; every other state uses
            // the configured green.
            SetColor(Squad.StateMachine.InState<InactiveState>()
                ? Color.gray
                : ColorsMaterialsConfig.Instance.dictionaryColors.colorGreen);
        }

        private void OnCharacterAddedToSquad(Character soldier)
        {
            SubscribeToCharacterEvents(soldier);
        }

        /// <summary>
        /// Both events call the squad-wide recompute methods, so a change on one member
        /// recalculates the totals over all members rather than applying a difference.
        /// </summary>
        private void SubscribeToCharacterEvents(Character soldier)
        {
            soldier.ItemsContainer.AmmunitionHandler.Ammunition.OnChangeQuantity += SetAmmoQuantity;
            soldier.Health.OnHealthUpdated += SetHpQuantity;
        }

        private void OnCharacterRemovedFromSquad(Character soldier)
        {
            UnsubscribeFromCharacterEvents(soldier);
        }

        /// <summary>
        /// Must detach the same two handlers that SubscribeToCharacterEvents attached; otherwise a
        /// removed member's ammo or health changes would still refresh this label's bars.
        /// </summary>
        private void UnsubscribeFromCharacterEvents(Character soldier)
        {
            soldier.ItemsContainer.AmmunitionHandler.Ammunition.OnChangeQuantity -= SetAmmoQuantity;
            soldier.Health.OnHealthUpdated -= SetHpQuantity;
        }

        private void GiveDisbandOrder()
        {
            // The disband button only issues the order; this label is neither unsubscribed nor
            // removed here.
            Squad.OrdersHandlers.GiveOrder(new DisbandOrder(), true);
        }

        private void OnSquadStatusChangeHandler()
        {
            // The status is read from the handler rather than passed in, so the call from Init and
            // the calls from the event give the same result.
            SetStateIcon(Squad.PlayerGroupStatusHandler.Status);
            tooltips.OnStatusChange(Squad.PlayerGroupStatusHandler.Status);
        }

        private void OnSquadWeaponChangeHandler(Weapon weapon)
        {
            SetWeaponIcon(weapon);
            tooltips.OnWeaponChanged(weapon);
        }

        private void OnVehicleChanged(Vehicle vehicle)
        {
            // A null vehicle, or one equal to the cached vehicle, is treated as losing
            // the vehicle: the fuel bar hides and the scavenging bar shows.
            if (_squadVehicle == vehicle || vehicle == null)
            {
                UnsubscribePreviousVehicle();
                
                fuelSliderObject.gameObject.SetActive(false);
                scavengingSliderObject.gameObject.SetActive(true);

                return;
            }

            // A new vehicle shows the fuel bar and hides the scavenging bar. The fuel bar is drawn
            // once right away, so it is correct before the first change event, and the vehicle is
            // cached so UnsubscribePreviousVehicle can detach from it later.
            fuelSliderObject.gameObject.SetActive(true);
            scavengingSliderObject.gameObject.SetActive(false);
            
            Squad.VehicleHandler.Vehicle.Fuel.OnChangeQuantity += SetFuelQuantity;
            SetFuelQuantity();
            
            _squadVehicle = vehicle;
        }

        private void UnsubscribePreviousVehicle()
        {
            // Returns early when nothing is cached, so both OnVehicleChanged and Unsubscribe can
            // call it whatever the vehicle state.
            if (_squadVehicle == null)
            {
                return;
            }
            
            _squadVehicle.Fuel.OnChangeQuantity -= SetFuelQuantity;
            _squadVehicle = null;
        }

        /// <summary>
        /// Reads Squad every frame, so Init must run before the first Update. Because
        /// SetScavengingProgress toggles the scavenging bar here every frame, that bar's visibility
        /// follows progress, not only the vehicle branch in OnVehicleChanged.
        /// </summary>
        private void Update()
        {
            inBuildingLeftIcon.gameObject.SetActive(Squad.IsInBuilding());
            inBuildingRightIcon.gameObject.SetActive(Squad.IsInBuilding());

            SetProperSquadVehicleIcon();

            // Progress counts only when it is above 0; when no scavengable is occupied, or
            // progress is 0, the value 0 is passed, which hides the bar.
            if (Squad.GetOccupiedScavengable() != null && Squad.GetOccupiedScavengable().GetScavengeProgress() > 0)
            {
                SetScavengingProgress(Squad.GetOccupiedScavengable().GetScavengeProgress());
                return;
            }

            SetScavengingProgress(0);
        }

        public void SetEmblemID(int id)
        {
            // Pads single digits to two characters: 7 gives "07", while 12 and 123 stay as they
            // are; -3 is already two characters long, so it stays "-3".
            string num = id.ToString();

            if (num.Length == 1)
            {
                num = "0" + num;
            }

            emblemText.text = num;
        }

        private void SetMembersQuantity(int members)
        {
            // The current count comes from Init or CharactersNumberChanged, and the maximum is
            // read again on each call; 3 members out of 4 shows "3/4".
            int maxMembers = Squad.GetMaxGroupCount();
            membersText.text = $"{members}/{maxMembers}";
        }

        private void SetFuelQuantity()
        {
            // Reads the squad's current vehicle through VehicleHandler, so it is only meaningful
            // while the squad has one; the fill is the fraction of capacity left.
            fuelSlider.fillAmount = Squad.VehicleHandler.Vehicle.Fuel.FuelQuantity /
                                    Squad.VehicleHandler.Vehicle.Fuel.FuelCapacity;
        }

        private void SetScavengingProgress(float value)
        {
            // The bar is visible only for values strictly between 0 and 1: both 0 and a finished 1
            // hide it, while 0.4 shows it 40% filled.
            scavengingSliderObject.gameObject.SetActive(value > 0 && value < 1f);
            scavengingSlider.fillAmount = value;
        }

        private void SetHpQuantity()
        {
            float hpMax = 0;
            float hpCur = 0;

            // Walks member slots up to GetMaxGroupCount and skips slots with no member or a null
            // entry, so members past the maximum are not counted. For example, members at 50/100
            // and 100/100 give a fill of 150/250 = 0.6 and text built from the truncated 150 and
            // 250.
            for (int i = 0; i < Squad.GetMaxGroupCount(); i++)
            {
                if (Squad.Characters.Count >= i + 1)
                {
                    Character soldier = Squad.Characters[i];

                    if (soldier != null)
                    {
                        hpCur += soldier.Health.Hp;
                        hpMax += soldier.Health.GetMaxHealth();
                    }
                }
            }

            hpSlider.fillAmount = hpCur / hpMax;
            hpCount.text = NumbersContainer.GetTruncateFloatAsString(hpCur) + "/" +
                           NumbersContainer.GetTruncateFloatAsString(hpMax);
        }

        private void SetAmmoQuantity()
        {
            float ammoCur = 0;
            float ammoMax = 0;

            for (int i = 0; i < Squad.GetMaxGroupCount(); i++)
            {
                if (Squad.Characters.Count >= i + 1)
                {
                    Character soldier = Squad.Characters[i];

                    if (soldier != null)
                    {
                        // Current and maximum are both scaled by 100, so the fill ratio equals the
                        // raw ratio and only the text is scaled. For example, quantities 3 of 5
                        // and 2 of 5 give 500/1000, which is a fill of 0.5.
                        ammoCur += soldier.ItemsContainer.AmmunitionHandler.Ammunition.Quantity * 100;
                        ammoMax += soldier.ItemsContainer.AmmunitionHandler.Ammunition.MaxQuantity * 100;
                    }
                }
            }

            ammoSlider.fillAmount = ammoCur / ammoMax;
            ammoCount.text = NumbersContainer.GetTruncateFloatAsString(ammoCur) + "/" +
                             NumbersContainer.GetTruncateFloatAsString(ammoMax);
        }

        /// <summary>
        /// Detaches every handler that Init attached except the trigger handlers,
        /// plus the per-character and vehicle ones.
        /// </summary>
        public void Unsubscribe()
        {
            Squad.StateMachine.OnStateChange -= OnGroupStateChanged;
            Squad.PlayerGroupStatusHandler.OnStatusChange -= OnSquadStatusChangeHandler;
            Squad.WeaponsHandler.OnWeaponChange -= OnSquadWeaponChangeHandler;
            Squad.OnGroupNameChanged -= FillGroupName;
            Squad.CharactersNumberChanged -= SetMembersQuantity;
            Squad.VehicleHandler.OnVehicleChanged -= OnVehicleChanged;
            Squad.OnCharacterAdded -= OnCharacterAddedToSquad;
            Squad.OnCharacterRemoved -= OnCharacterRemovedFromSquad;
            inputFieldSwitchComponent.OnEndEdit -= UpdateGroupName;
            UnsubscribePreviousVehicle();
            
            foreach (Character soldier in Squad.Characters)
            {
                UnsubscribeFromCharacterEvents(soldier);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Every click, single or double, schedules a selection unless one is already pending.
            // If a double click arrives within the delay, there is still only one coroutine; the
            // camera move happens on the second click, and selection follows 0.2 s after the
            // first.
            if (!_isSelecting)
            {
                StartCoroutine(DelayedSelectSquad());
            }

            if (eventData.clickCount != 2)
            {
                return;
            }

            CursorsManager.ConsumeDoubleClick();

            // When the squad's XZ position is inside the map bounds, the camera follows it at
            // once. Outside the bounds, it follows at once only in expedition view; otherwise the
            // view zooms out first, and the follow runs in the completion callback.
            if (MapEssentials.Map.Bound.Contains(Squad.transform.position.ToVector2XZ()))
            {
                GameCamera.Active.FollowObject(Squad.transform);
            }
            else
            {
                if (ExpeditionView.Active)
                {
                    GameCamera.Active.FollowObject(Squad.transform);
                }
                else
                {
                    _expeditionGridController.RunZoomOutToExpeditionView(() => { GameCamera.Active.FollowObject(Squad.transform); });
                }
            }
        }

        private IEnumerator DelayedSelectSquad()
        {
            // The flag is set before the wait and cleared only after SquadsController has been
            // called, so clicks in between do not schedule a second selection.
            _isSelecting = true;
            yield return _delaySelectSquadTime;
            _squadsController.OnSquadClicked(Squad, null, true);
            _isSelecting = false;
        }

        private void SetStateIcon(PlayerGroupStatus playerGroupStatus)
        {
            // Statuses with no entry in the config's SquadStatus dictionary leave the previous
            // icon in place.
            if (!ColorsMaterialsConfig.Instance.dictionaryColors.SquadStatus.ContainsKey(playerGroupStatus))
            {
                return;
            }

            SetSquadStateIcon(ColorsMaterialsConfig.Instance.dictionaryColors.SquadStatus[playerGroupStatus]
                .statusSprite);
        }

        private void SetColor(Color color)
        {
            // The member icon and the state icon are not tinted; only these five images change
            // color.
            frameImage.color = color;
            squadVehicleIcon.color = color;
            weaponIcon.color = color;
            inBuildingLeftIcon.color = color;
            inBuildingRightIcon.color = color;
        }
    }
}
