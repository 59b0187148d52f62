/*
 * One citizen's name and portrait index for customization.
 */
using System;

namespace GameCustomization.CitizensCustomization
{
    [Serializable]
    public struct CitizenData
    {
        public string name;
        public int portraitId;
    }
}
