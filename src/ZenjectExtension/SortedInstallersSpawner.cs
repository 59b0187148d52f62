/*
 * On Awake, instantiates the InstallersInitializer prefab as a child of this object.
 */
using UnityEngine;

namespace ZenjectExtension
{
    public class SortedInstallersSpawner : MonoBehaviour
    {
        [SerializeField] InstallersInitializer installersInitializer;

        void Awake()
        {
            Instantiate(installersInitializer, transform);
        }
    }
}
