/*
 * Describes one resource kind as an asset: its id, UI sprite and resource type. Helpers build
 * crates of that type and look up the localized name and description.
 */
using Gameplay.GameResources;
using Language;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Data.Resorces
{
    [CreateAssetMenu(fileName = "ResorcesData", menuName = "ScriptableObject/ResorcesData")]
    public class ResourceData : SerializedScriptableObject
    {
        [SerializeField] protected string id;
        [SerializeField] protected string idTranslation;
        [SerializeField] private Sprite spriteUI;
        [SerializeField] private ResourceID resourceType;

        public string Id => id;

        public Sprite SpriteUI => spriteUI;

        public ResourceID ResourceType => resourceType;

        public ResourceCrate GetResourceCrate()
        {
            return new ResourceCrate(resourceType, 1);
        }

        public ResourceCrate GetResourceCrate(float quantity)
        {
            return new ResourceCrate(resourceType, quantity);
        }

        public string GetName()
        {
            return LEManager.Get(GetTranslationKey(), true);
        }

        public string GetDescription()
        {
            // The description key always appends "_description" to the raw idTranslation, not to
            // GetTranslationKey, so a subclass that overrides the key changes the name but not the
            // description; e.g. idTranslation "wood" gives "wood_description".
            var key = idTranslation + "_description";
            return LEManager.Get(key, true);
        }

        public virtual string GetTranslationKey()
        {
            return idTranslation;
        }

        [SerializeField]
        public bool showOnUI = true;
    }
}
