/*
 * Event toggle for tutorial events, tied to the story toggle. Its starting state comes from
 * EventModeHandler, and OnLoadEvents forwards to GameCustomize.OnLoadTutorialEvents. When story
 * events are turned off, tutorial events are turned off in GameCustomize as well. The subscription
 * to the story toggle is removed on destroy.
 */
using System;
using Language;
using UnityEngine;

namespace GameCustomization
{
    public class TutorialEvents : EventToggle
    {
        [SerializeField] private StoryEvents storyEvents;
        
        protected override EventConfig Config => GameCustomizeConfig.tutorialEvents;
        
        protected override event Action<bool> OnLoadEvents
        {
            add => Customize.OnLoadTutorialEvents += value;
            remove => Customize.OnLoadTutorialEvents -= value;
        }

        protected override void SetEvent(bool events)
        {
            Customize.LoadTutorialEvents(events);
        }
        
        protected override void InitToggle()
        {
            SetToggleWithoutNotify(EventModeHandler.GetTutorialModeState);
            // The story toggle is a serialized reference, so it must be assigned before this runs.
            storyEvents.OnToggleStateChanged += HandleStoryToggleChanged;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            storyEvents.OnToggleStateChanged -= HandleStoryToggleChanged;
        }

        /// <summary>
        /// The parameter carries the story toggle's state. Only false has an effect; turning story
        /// events on leaves tutorial events as they are.
        /// </summary>
        private void HandleStoryToggleChanged(bool tutorialToggleState)
        {
            if(!tutorialToggleState)
            {
                SetEvent(false);
            }
        }

        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            tooltip.SetId(LEManager.Get("Code.GameCustomization.tutorialMode_tooltip_description"));
        }
    }
}
