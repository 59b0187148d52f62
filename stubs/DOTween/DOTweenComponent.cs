// Stand-in for DOTween's hidden driver component: advances the tweens on every frame with the scaled frame time.
using UnityEngine;

namespace DG.Tweening
{
    internal class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            TweenManager.Update(Time.deltaTime);
        }
    }
}
