// Stand-in for Mesh Animator's MeshAnimatorBase component: picks the current animation by name and keeps the playback speed; no frames are played, so animations never finish.
using System;
using UnityEngine;

namespace FSG.MeshAnimator
{
    public class MeshAnimatorBase : MonoBehaviour
    {
        public MeshAnimationBase[] animations = new MeshAnimationBase[0];
        public float speed = 1f;

        public event Action<string> OnAnimationFinished;

        public bool initialized { get; private set; }

        public MeshAnimationBase currentAnimation { get; private set; }

        public void Play(string animationName)
        {
            MeshAnimationBase animation = Array.Find(animations, a => a != null && a.IsName(animationName));
            if (animation != null)
            {
                currentAnimation = animation;
            }
        }

        public void Crossfade(string animationName, float speed)
        {
            Play(animationName);
        }

        private void Start()
        {
            initialized = true;
        }
    }
}
