// Stand-in for the cakeslice Outline component: holds the outline colour index and whether the outline is wanted; nothing is drawn.
using UnityEngine;

namespace cakeslice
{
    public class Outline : MonoBehaviour
    {
        public int color;

        public bool Enable { get; private set; }

        public void EnableOutline()
        {
            Enable = true;
            enabled = true;
        }

        public void DisableOutline()
        {
            Enable = false;
            enabled = false;
        }
    }
}
