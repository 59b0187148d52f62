/*
 * Exposes a serialized HumanPointer reference read-only, so other components can reach the pointer
 * through this object.
 */
namespace Gameplay.Units.Icons
{
    using UnityEngine;


    public class HumanPointerReferenceHolder : MonoBehaviour
    {
        public HumanPointer HumanPointer
        {
            get { return humanPointer; }
        }

        [SerializeField]
        private HumanPointer humanPointer;
    }
}
