using UnityEngine;

namespace VFX
{
    /// <summary>
    /// A character's blood: a splash on each hit and a puddle that
    /// shrinks away as its value goes from 0 to 1 while the body disappears.
    /// </summary>
    public class BloodEffect : MonoBehaviour
    {
        [SerializeField] private ParticleSystem bloodSplash;
        [SerializeField] private Transform bloodPuddle;
        [SerializeField] private float maxPuddleScale = 1f;

        public void PlayBloodSplash()
        {
            if (bloodSplash != null)
            {
                bloodSplash.Play();
            }
        }

        public void SetBloodPuddleValue(float value)
        {
            if (bloodPuddle == null)
            {
                return;
            }

            float scale = (1f - Mathf.Clamp01(value)) * maxPuddleScale;
            bloodPuddle.gameObject.SetActive(scale > 0f);
            bloodPuddle.localScale = new Vector3(scale, bloodPuddle.localScale.y, scale);
        }
    }
}
