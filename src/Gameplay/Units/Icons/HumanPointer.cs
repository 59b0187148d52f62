/*
 * Pointer for human squads that adds a highlight frame with punching corners, a weapon icon,
 * member indicators, a status icon, a progress bar and a radio popup to the base pointer. Each
 * visibility call lets the base update the animator and collider, then activates or deactivates
 * the whole object. UpdateState adds the current weapon icon for concrete groups.
 */
namespace Gameplay.Units.Icons
{
    using DG.Tweening;
    using GameInput;
    using Player;
    using UI;
    using UI.WorldMarkers;
    using UnityEngine;
    using UnityEngine.Serialization;
    using Utilities;


    public class HumanPointer : Pointer
    {
        [SerializeField]
        private SpriteRenderer highlightObj;
        [SerializeField]
        private SpriteRenderer weaponIcon;
        [FormerlySerializedAs("progressBarCountSquadMember")]
        [SerializeField]
        private MembersCount _membersCount;
        [SerializeField]
        protected ProgressBar progressBar;
        [SerializeField]
        protected SpriteRenderer status;
        [SerializeField]
        private UnitRadioPopup unitRadioPopup;
        [SerializeField]
        private SpriteRenderer frameCorners;

        /// <summary>
        /// Corner scale captured in Awake and restored before and after every punch, so repeated
        /// highlights never compound.
        /// </summary>
        private Vector3 _cornersInitialScale;

        protected override void Awake()
        {
            base.Awake();

            _cornersInitialScale = frameCorners.transform.localScale;

            // The progress bar starts hidden until SetProgress or ShowProgressBar activates it.
            HideProgressBar();
        }

        public override void UpdateStatusIcon(PlayerGroupStatusHandler playerGroupStatusHandler)
        {
            // A status missing from the config dictionary leaves the current sprite and colour
            // unchanged.
            if (ColorsMaterialsConfig.Instance.dictionaryColors.SquadStatus.ContainsKey(playerGroupStatusHandler.Status) == false)
            {
                return;
            }

            status.sprite = ColorsMaterialsConfig.Instance.dictionaryColors.SquadStatus[playerGroupStatusHandler.Status]
                .statusSprite;
            status.color = ColorsMaterialsConfig.Instance.dictionaryColors.SquadStatus[playerGroupStatusHandler.Status]
                .statusColor;
        }

        public override void SetWeaponIcon(Sprite icon)
        {
            weaponIcon.sprite = icon;
            // Assigning a sprite always makes the icon visible again, even if it was switched off.
            SetWeaponIconState(true);
        }

        public override void SetWeaponIconState(bool active)
        {
            weaponIcon.gameObject.SetActive(active);
        }

        public override void ShowTooltipPopup(global::Radio.RadioMessage radioMessage)
        {
            string message = radioMessage.GetTooltipText(); ;
            unitRadioPopup.SetOutlineColor(radioMessage);
            unitRadioPopup.PlayAnim(message);
        }

        public override void HighlightIcon()
        {
            base.HighlightIcon();

            highlightObj.enabled = true;
            frameCorners.enabled = true;

            // Completing the running punch first means a quick second highlight starts from the
            // rest scale instead of mid-punch. The punch adds 0.25 to x and y for 0.25 s, and the
            // completion callback snaps the scale back.
            frameCorners.transform.DOComplete();
            frameCorners.transform.localScale = _cornersInitialScale;

            frameCorners.transform
                .DOPunchScale(new UnityEngine.Vector3(0.25f, 0.25f, 1f), 0.25f, 1, 1f)
                .OnComplete(() => { frameCorners.transform.localScale = _cornersInitialScale; });
        }

        public override void UnhighlightIcon()
        {
            base.UnhighlightIcon();

            highlightObj.enabled = false;
            frameCorners.enabled = false;
        }

        public override void UpdateSquadCount(int count, int countMax)
        {
            // The indicator total is set before the active count. For example, 3 of 5 builds five
            // indicators, then marks three.
            _membersCount.SetIndicatorsNumber(countMax);
            _membersCount.SetActiveCount(count);
        }

        public override void SetTargetType(bool targetIsBuilding)
        {
        }

        public override void ShowStatuses()
        {
            status.gameObject.SetActive(true);
        }

        public override void HideStatuses()
        {
            status.gameObject.SetActive(false);
        }

        public override void SetProgress(float progress)
        {
            // Visibility is toggled on the bar's parent, so the bar and anything else under that
            // parent show and hide together.
            progressBar.transform.parent.gameObject.SetActive(true);
            progressBar.SetProgress(progress);
        }

        public override void ShowProgressBar()
        {
            progressBar.transform.parent.gameObject.SetActive(true);
        }

        public override void HideProgressBar()
        {
            progressBar.transform.parent.gameObject.SetActive(false);
        }

        public override void SetVehicleStatus(Vehicles.Vehicle.VehicleStates vehicleState)
        {
        }

        public override void Show()
        {
            base.Show();
            
            gameObject.SetActive(true);
        }

        public override void Hide()
        {
            base.Hide();
            
            gameObject.SetActive(false);
        }

        public override void ShowImmediately()
        {
            base.ShowImmediately();
            
            gameObject.SetActive(true);
        }

        public override void HideImmediately()
        {
            base.HideImmediately();
            
            gameObject.SetActive(false);
        }

        public override void EnableMembersIndicators()
        {
            _membersCount.gameObject.SetActive(true);
        }

        public override void DisableMembersIndicators()
        {
            _membersCount.gameObject.SetActive(false);
        }

        public override void SetColor(Color color)
        {
            base.SetColor(color);

            // The base colours the icons, frame, house icon and line; the weapon icon and member
            // indicators are tinted here.
            weaponIcon.color = color;

            _membersCount.SetColor(color);
        }

        public override void UpdateState(Interfaces.IGroup group)
        {
            base.UpdateState(group);

            // Only groups that are a Group get a weapon icon refresh; anything else keeps its
            // previous icon.
            if (group is Group humanGroup)
            {
                SetWeaponIcon(humanGroup.WeaponsHandler.GetCurrentWeaponSprite());
            }
        }
    }
}
