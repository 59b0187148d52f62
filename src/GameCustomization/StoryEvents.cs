/*
 * Event toggle for story events. It reads the storyEvents config and forwards OnLoadEvents
 * subscriptions to GameCustomize.OnLoadStoryEvents. On each change it stores the value and raises
 * OnToggleStateChanged, which TutorialEvents listens to. The toggle starts at the config default
 * without raising anything.
 */
using System;
using Language;

namespace GameCustomization
{
    public class StoryEvents : EventToggle
    {
        protected override EventConfig Config => GameCustomizeConfig.storyEvents;
        
        public event Action<bool> OnToggleStateChanged;

        protected override event Action<bool> OnLoadEvents
        {
            add => Customize.OnLoadStoryEvents += value;
            remove => Customize.OnLoadStoryEvents -= value;
        }

        protected override void SetEvent(bool events)
        {
            Customize.LoadStoryEvents(events);
            // Raised after GameCustomize is updated, so listeners see the stored state.
            OnToggleStateChanged?.Invoke(events);
        }

        protected override void InitToggle()
        {
            SetToggleWithoutNotify(Config.defaultActive);
        }

        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            tooltip.SetId(LEManager.Get("Code.GameCustomization.storyMode_tooltip_description"));
        }
    }
}
