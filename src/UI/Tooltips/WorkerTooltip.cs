/*
 * Shows a worker's face, name, job label and job icon, with a damage bar kept live while visible.
 * Show subscribes UpdateDamage to the worker's health updates and Hide unsubscribes it, so each
 * Show should be paired with a Hide. Children get a fixed icon and material and no job icon.
 */
using Gameplay.GameResources;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Language;
using ScriptableObjectScripts.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Tooltips
{
    public class WorkerTooltip : TooltipUI
    {
        [SerializeField]
        private Image face;
        [SerializeField]
        private Image damageBar;
        [SerializeField]
        private Image workIcon;
        [SerializeField]
        private TextMeshProUGUI workerName;
        [SerializeField]
        private TextMeshProUGUI workerJob;
        [SerializeField]
        private WorkersPanelData workersData;
        [SerializeField]
        private Sprite childIcon;
        [SerializeField]
        private Material childMaterial;
        [SerializeField]
        private GameObject workIconParent;

        private Health _workersHealth;
        private const string _unemployedTranslationKey = "prof_unemployed";
        private string _unemployedTranslation;

        /// <summary>
        /// The unemployed label is resolved in Start, so Start must run before the first Show for
        /// an adult without work.
        /// </summary>
        void Start()
        {
            _unemployedTranslation = LEManager.Get(_unemployedTranslationKey);
        }

        public void Show(Character worker)
        {
            _workersHealth = worker.Health;
            // The subscription is removed in Hide; the field keeps the health object so it can be
            // detached.
            _workersHealth.OnHealthUpdated += UpdateDamage;
            // Fills the bar now rather than waiting for a health update.
            UpdateDamage();
            if (worker.IsChild)
            {
                face.sprite = childIcon;
                face.material = childMaterial;
            }
            else
            {
                face.sprite = worker.FaceData.Face;
                face.material = null;
            }
            workerName.text = worker.Name;
            // Re-enabled on each Show because the child branch below turns it off.
            workIconParent.SetActive(true);
            if (worker.WorkModule.CurrentWork == null)
            {
                if (worker.IsChild)
                {
                    workerJob.text = Employment.Children.ToString();
                    workIconParent.SetActive(false);
                }
                else
                {
                    workerJob.text = _unemployedTranslation;
                    // The icon comes from the first label whose id matches the employment.
                    var thisWorkerWork = workersData.labels.Find(p => p.id == Employment.Unemployed);
                    workIcon.sprite = thisWorkerWork.icon;
                }
            }
            else
            {
                workerJob.text = LEManager.Get(worker.WorkModule.CurrentWork.EmploymentType().ToString());
                var thisWorkerWork = workersData.labels.Find(p => p.id == worker.WorkModule.CurrentWork.EmploymentType());
                workIcon.sprite = thisWorkerWork.icon;
            }

            // Passes the stored UIElementID to the base Show with a Left_Top anchor.
            Show(UIElementID, EToolTipCursorAnchor.Left_Top);
        }

        public override void Hide(bool canShowLog = true)
        {
            if (_workersHealth != null)
            {
                _workersHealth.OnHealthUpdated -= UpdateDamage;
                _workersHealth = null;
            }
            base.Hide(canShowLog);
        }

        /// <summary>
        /// The bar fills as health drops: a health amount of 0.3 gives a fill of 0.7.
        /// </summary>
        void UpdateDamage()
        {
            if (_workersHealth != null)
                damageBar.fillAmount = 1 - _workersHealth.GetHealthAmount01();
        }

    }
}
