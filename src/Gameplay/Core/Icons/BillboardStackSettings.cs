using UnityEngine;

namespace Gameplay.Core.Icons
{
    /// <summary>
    /// How billboards sharing these settings line up in a stack: the direction and the spacing
    /// inside the stack and between stacks.
    /// </summary>
    [CreateAssetMenu(fileName = "BillboardStackSettings", menuName = "Icons/BillboardStackSettings")]
    public class BillboardStackSettings : ScriptableObject
    {
        public enum StackType
        {
            Vertical,
            Horizontal
        }

        public StackType stackType = StackType.Vertical;
        [SerializeField] private float spacingInStack = 1f;
        [SerializeField] private float spacingBetweenStacks = 2f;
        [SerializeField] private int order;

        public float SpacingInStack => spacingInStack;
        public float SpacingBetweenStacks => spacingBetweenStacks;

        /// <summary>
        /// Lower orders come first in a stack.
        /// </summary>
        public int Order => order;
    }
}
