/*
 * Base for panels that show one work item: an icon, a progress bar, a worker-count control and a
 * delete button. SetWorkBase swaps the shown work, unsubscribing from the old work's progress
 * event before subscribing to the new one. ClosePanel passes null, which leaves no handler
 * attached.
 */
using Gameplay.Units.Player.Workers.WorkSystem;
using Language;
using UI.InfoPanels;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Panels.WorksPanels
{
    public abstract class WorkPanel : SpecificPanelInfo
    {
        private const string workProgressKey = "Code.infoPanels.label.workProgress";
        public WorkBase WorkBase { get; private set; }
        private string workProgressText;
        
        [SerializeField] private Image iconImage;
        [SerializeField] protected WorkersCountChanger workersCountChanger;
        [SerializeField] private ProgressBarTextValue progressBar;
        [SerializeField] protected Button deleteButton;
        
        /// <summary>
        /// Looks up the progress label text once here, and every SetWorkBase call reuses it.
        /// </summary>
        protected virtual void Awake()
        {
            deleteButton.onClick.AddListener(OnDeleted);
            workProgressText = LEManager.Get(workProgressKey, false);
        }
        
        public override void ClosePanel()
        {
            base.ClosePanel();
            SetWorkBase(null);
        }
        
        protected virtual void OnDeleted()
        {
            CloseMe();
        }
        
        /// <summary>
        /// The worker counter gets the work even when it is null, but with null the method stops
        /// before any progress is shown or subscribed. Otherwise, the current progress is shown at
        /// once instead of waiting for the next event.
        /// </summary>
        public virtual void SetWorkBase(WorkBase workBase)
        {
            ClearWorkBase();
            progressBar.SetName(workProgressText + ":");
            
            WorkBase = workBase;
            workersCountChanger.SetWork(workBase);
            
            if (workBase == null)
                return;
            
            OnProgressUpdated(WorkBase.Progress);
            Subscribe(workBase);
        }

        public override void SetIcon(Sprite iconSprite)
        {
            iconImage.sprite = iconSprite;
        }

        public virtual void SetConceptSprite(Sprite conceptSprite)
        {
            header.SetConceptSprite(conceptSprite);
        }
        
        /// <summary>
        /// Does nothing when no work is set, so repeated SetWorkBase calls never unsubscribe twice.
        /// </summary>
        private void ClearWorkBase()
        {
            if (WorkBase == null) 
                return;

            WorkBase.OnProgressUpdated -= OnProgressUpdated;

            WorkBase = null;
        }

        private void Subscribe(WorkBase workBase)
        {
            workBase.OnProgressUpdated += OnProgressUpdated;
        }

        private void OnProgressUpdated(float progress)
        {
            progressBar.SetPercentProgressLabel(progress);
        }
    }   
}
