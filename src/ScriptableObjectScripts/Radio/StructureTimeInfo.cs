/*
 * Pairs a structure with its attack-message countdown, which starts at zero.
 */
using Gameplay.Rebuilding;

namespace ScriptableObjectScripts.Radio
{
    public class StructureTimeInfo
    {
        public Structure Structure;
        public float Time;

        public StructureTimeInfo(Structure structure)
        {
            Structure = structure;
        }
    }
}
