using Pathfinding;
using UnityEngine;

namespace Navigation
{
    /// <summary>
    /// A node link whose connection carries a navigation tag, so paths through it can be told
    /// apart.
    /// </summary>
    public class TaggedNodeLink : NodeLink2
    {
        [SerializeField] private uint linkTag;

        public uint LinkTag => linkTag;
    }
}
