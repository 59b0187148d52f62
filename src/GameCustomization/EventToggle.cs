/*
 * Base for a labelled toggle that turns one game event setting on or off. Start sends toggle
 * changes to the subclass's SetEvent and lets the subclass set the starting state. It also
 * subscribes SetToggle to the subclass's load event, so loaded values move the toggle, and keeps
 * the label translated through LEManager.
 */
using System;
using Language;
using TMPro;
using UI.Tooltips;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace GameCustomization
{
    public abstract class EventToggle : MonoBehaviour
    {
        [SerializeField] protected TextMeshProUGUI  label;
        [SerializeField] protected Toggle           toggle;
        [SerializeField] protected TooltipTriggerUI tooltip;
        
        [Inject] protected GameCustomize       Customize;
        [Inject] protected GameCustomizeConfig GameCustomizeConfig;

        protected Color LabelDefaultColor;

        protected abstract EventConfig Config { get; }
        
        /// <summary>
        /// Subclasses supply the add and remove accessors, so Start and OnDestroy attach SetToggle
        /// to whatever source the subclass forwards to.
        /// </summary>
        protected abstract event Action<bool> OnLoadEvents;

        [Serializable] 
        public struct EventConfig
        {
            public bool   defaultActive;
            public string defaultTranslationKey;
        }

        void Start()
        {
            tooltip.Init();
            toggle.onValueChanged.AddListener(SetEvent);
            LabelDefaultColor = label.color;
            InitToggle();
            OnLoadEvents += SetToggle;
            LEManager.OnLanguageChanged += OnLanguageChanged;
            // Covers a language that finished loading before this Start ran, when
            // OnLanguageChanged has already fired.
            if (LEManager.Instance.CurrentLaungageLoad)
            {
                OnLanguageChanged();
            }
        }

        protected virtual void OnDestroy()
        {
            OnLoadEvents -= SetToggle;
            LEManager.OnLanguageChanged -= OnLanguageChanged;
        }

        protected virtual void OnLanguageChanged()
        {
            label.text = LEManager.Get(Config.defaultTranslationKey);
        }

        /// <summary>
        /// Setting isOn raises onValueChanged when the state changes, so this also runs SetEvent.
        /// Use SetToggleWithoutNotify to move the toggle without applying the event.
        /// </summary>
        protected void SetToggle(bool value)
        {
            toggle.isOn = value;
        }

        protected void SetToggleWithoutNotify(bool state)
        {
            toggle.SetIsOnWithoutNotify(state);
        }
        
        protected abstract void SetEvent(bool events);
        
        protected abstract void InitToggle();
    }
}
