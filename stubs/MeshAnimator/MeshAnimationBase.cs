// Stand-in for Mesh Animator's MeshAnimationBase: a baked animation asset with its name and wrap mode.
using UnityEngine;

namespace FSG.MeshAnimator
{
    public class MeshAnimationBase : ScriptableObject
    {
        public string animationName;
        public WrapMode wrapMode = WrapMode.Default;

        public bool IsName(string animationName)
        {
            return this.animationName == animationName;
        }
    }
}
