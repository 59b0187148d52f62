/*
 * Keeps a UI image's sprite in step with the difficulty level. It subscribes to the sibling
 * DifficultyLevel component on Awake, unsubscribes on destroy, and on each change picks the sprite
 * from the injected config.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace GameCustomization
{
    public class LevelBackground : MonoBehaviour
    {
        private DifficultyLevel _difficultyLevel;

        [System.Serializable] public struct LevelBackgroundConfig
        {
            public Sprite[] levels;
        }

        [SerializeField] private Image background;

        [Inject] private GameCustomizeConfig _config;

        private void Awake()
        {
            _difficultyLevel = GetComponent<DifficultyLevel>();
            _difficultyLevel.OnLevelChanged += OnLevelChanged;
        }

        private void OnDestroy()
        {
            _difficultyLevel.OnLevelChanged -= OnLevelChanged;
        }

        private void OnLevelChanged(int level)
        {
            // The level is used directly as an array index, so level 2 shows the third sprite.
            background.sprite = _config.levelBackground.levels[level];
        }
    }
}
