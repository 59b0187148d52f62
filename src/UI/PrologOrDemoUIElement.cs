/*
 * Hides its GameObject as soon as the component wakes.
 */
using UnityEngine;

namespace UI
{
    public class PrologOrDemoUIElement : MonoBehaviour
    {
        private void Awake()
        {
            gameObject.SetActive(false);
        }
    }
}
