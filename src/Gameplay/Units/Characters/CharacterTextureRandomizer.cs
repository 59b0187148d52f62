/*
 * Randomizes a character's look once. It picks a random accessory material, applies it either to
 * separate accessory renderers or to the matching slot on the body mesh, and sets the clothes
 * material from an id. The chosen accessory index also selects the matching work-tool material, so
 * materialsWithWorkTool must have at least as many entries as accessories.
 */
using Sirenix.Utilities;
using UnityEngine;

namespace Gameplay.Units.Characters
{
    public class CharacterTextureRandomizer : MonoBehaviour
    {
        [SerializeField]
        private Renderer humanMeshRenderer;

        [SerializeField]
        private Renderer[] humanAccessoriesRenderers;

        [SerializeField]
        private Material[] clothes;

        [SerializeField]
        private Material[] accessories;

        [SerializeField]
        private Material[] materialsWithWorkTool;

        /// <summary>
        /// -1 means no accessory has been picked, either before setup or because accessories is
        /// empty.
        /// </summary>
        private int _accessoriesIndex = -1;
        private bool _initialized;

        private Material DefaultAccessoriesMat => accessories[_accessoriesIndex];

        private static readonly int ColorFade = Shader.PropertyToID("_ColorFade");

        public void SetAppearanceId(int clothesId)
        {
            // The first call is final. Later calls change neither accessories nor clothes.
            if (_initialized)
                return;

            if (accessories.Length > 0)
            {
                _accessoriesIndex = UnityEngine.Random.Range(0, accessories.Length);
                SetAccessoriesMat(DefaultAccessoriesMat);
            }

            SetClothesMaterialId(clothesId);
            _initialized = true;
        }

        private void SetAccessoriesMat(Material accessoriesMat)
        {
            if (humanAccessoriesRenderers.Length == 0)
            {
                // With no separate renderers, only the first body material that has the
                // _ChestAccessoriesID property is replaced, and the whole array is assigned back.
                var mats = humanMeshRenderer.sharedMaterials;

                for (var i = 0; i < mats.Length; i++)
                {
                    if (mats[i].HasProperty("_ChestAccessoriesID"))
                    {
                        mats[i] = accessoriesMat;
                        break;
                    }
                }

                humanMeshRenderer.materials = mats;
            }
            else
            {
                for (var i = 0; i < humanAccessoriesRenderers.Length; i++)
                {
                    humanAccessoriesRenderers[i].material = accessoriesMat;
                }
            }
        }

        private void SetClothesMaterialId(int clothesId)
        {
            if (clothes.IsNullOrEmpty() == false)
                humanMeshRenderer.material = clothes[clothesId];
        }

        public void SetColorFade(float value)
        {
            // Reading Renderer.material gives this renderer its own material instance, so the fade
            // affects only this character.
            humanMeshRenderer.material.SetFloat(ColorFade, value);
        }

        public void SetWorkToolState(bool state)
        {
            if (_accessoriesIndex < 0)
                return;
            SetAccessoriesMat(state ? materialsWithWorkTool[_accessoriesIndex] : DefaultAccessoriesMat);
        }

    
    }
}
