/*
 * When the serialized flag is set, Awake marks this GameObject to survive scene loads.
 */
using UnityEngine;

namespace Utilities
{
    public class DoNotDestroyOnLoadComponent : MonoBehaviour
    {
        [SerializeField]
        private bool doNotDestroy = true;

        private void Awake()
        {
            if (doNotDestroy)
            {
                DontDestroyOnLoad(gameObject);
            }
        }
    }
}
