/*
 * Shows the emblems object only when the save data reports the "emblem" content as unlocked. It
 * hides the object otherwise and does nothing when no object is assigned.
 */
using UnityEngine;
using static SaveHandler;

namespace Animations.RuinedStructures
{
    public class EmblemsChecker : MonoBehaviour
    {
        [SerializeField] private GameObject emblemsObject;

        public void SetEmblems()
        {
            if (emblemsObject == null)
                return;

            var isUnlocked = SaveData.ContentStateController.IsContentUnlocked("emblem");
            emblemsObject.gameObject.SetActive(isUnlocked);
        }

    }
}
