/*
 * Gives a level's emblem Image the UI material that EmblemMaterial exposes statically; this is
 * done once, on Start.
 */
using GameCustomization.Emblem;
using UnityEngine;
using UnityEngine.UI;

namespace GameCustomization
{
    public class LevelEmblem : MonoBehaviour
    {
        [SerializeField] private Image emblem;

        private void Start()
        {
            emblem.material = EmblemMaterial.UiMaterial;
        }
    }
}
