/*
 * Completes an achievement the first time the events system raises a given event id, through the
 * static EventsSystemController.OnEventAppeared event. There is no counter to load or save.
 */
using EventsSystem;

namespace Achievements
{
    public class EventAchievementTrigger : BaseAchievementTrigger
    {
        protected readonly string _eventId;

        public EventAchievementTrigger(AchievementsManager achievementsManager, string achId, string eventId) : base(achievementsManager, achId)
        {
            if (IsCompleted)
            {
                return;
            }

            // A static event keeps this trigger referenced until OnDispose unsubscribes it.
            EventsSystemController.OnEventAppeared += OnEventAppeared;
            _eventId = eventId;
        }
        
        protected virtual void OnEventAppeared(string eventId)
        {
            // Any other event id is ignored.
            if (eventId != _eventId)
            {
                return;
            }

            Complete();
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            EventsSystemController.OnEventAppeared -= OnEventAppeared;
        }

        /// <summary>
        /// Nothing is stored; completion is held only by the achievements handler.
        /// </summary>
        protected override void LoadProgress(AchievementsData data)
        {

        }
    }
}
