/*
 * Rate-limits radio warnings per resource. It keeps one countdown for each ResourceID value; each
 * UpdateResourceChecker call lowers every countdown by gameplay time, and CanNotify resets a
 * countdown to the message's delay whenever it allows a warning.
 */
using System;
using System.Collections.Generic;
using Controllers.Time;
using Gameplay.GameResources;
using Radio;

namespace ScriptableObjectScripts.Radio
{
    public class RadioResourceChecker
    {
        private readonly float _delayBetweenMessages;
        private readonly List<ResourceTimeInfo> _resourceTimeInfos = new List<ResourceTimeInfo>();

        public RadioResourceChecker(RadioMessage outOfResourceMessage)
        {
            _delayBetweenMessages = outOfResourceMessage.delayBetweenMessagesForEveryResource;
            var array = Enum.GetValues(typeof(ResourceID));
            // Timers start at zero, so the first warning for every resource is allowed at once.
            foreach (var value in array)
            {
                _resourceTimeInfos.Add(new ResourceTimeInfo((ResourceID)value));
            }
        }


        public void UpdateResourceChecker()
        {
            foreach (ResourceTimeInfo resourceTimeInfo in _resourceTimeInfos)
            {
                resourceTimeInfo.Time -= TimeController.GameplayDeltaTime;
            }
        }

        /// <summary>
        /// Example with a delay of 10: a true call sets the timer to 10. After 4 seconds of updates
        /// the timer reads 6, and calls return false until it reaches 0. An ID with no timer
        /// returns true.
        /// </summary>
        public bool CanNotify(ResourceID resourceID)
        {
            foreach (ResourceTimeInfo resourceTimeInfo in _resourceTimeInfos)
            {
                if(resourceTimeInfo.ResourceID == resourceID)
                {
                    if(resourceTimeInfo.Time <= 0)
                    {
                        resourceTimeInfo.Time = _delayBetweenMessages;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }      
            }

            return true;
        }
    }
}
