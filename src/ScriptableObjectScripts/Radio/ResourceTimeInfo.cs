/*
 * Pairs a ResourceID with a countdown that starts at zero.
 */
using Gameplay.GameResources;

namespace ScriptableObjectScripts.Radio
{
    public class ResourceTimeInfo
    {   
        public ResourceID ResourceID;
        public float Time;

        public ResourceTimeInfo(ResourceID resourceID)
        {
            ResourceID = resourceID;
        }
    }
}
