/*
 * Asset type, created from the Configs menu, that gathers the config structs each customization
 * widget reads: three slider configs, names, extra toggles, start month, difficulty, background,
 * two event toggles and the emblem.
 */
using JutsuGamesConfig.Runtime;
using UnityEngine;

namespace GameCustomization
{
    [CreateAssetMenu(fileName = "GameCustomizeConfig", menuName = "Configs/GameCustomizeConfig")]
    public class GameCustomizeConfig : Config
    {
        public SliderSettings.SliderConfig peopleSettings;
        public SliderSettings.SliderConfig resourcesSettings;
        public SliderSettings.SliderConfig hordesNumberSettings;

        public NamesSettings.NamesConfig namesSettings;
        public MoreSettings.MoreSettingsConfig moreSettings;
        public StartMonthSettings.StartMonthConfig startMonthSettings;
        public DifficultyLevel.DifficultyLevelConfig difficultyLevel;
        public LevelBackground.LevelBackgroundConfig levelBackground;
        public EventToggle.EventConfig tutorialEvents;
        public EventToggle.EventConfig storyEvents;
        public Emblem.Emblem.EmblemConfig emblem;
    }
}
