/*
 * Holds the current game setup: population, resources and horde multipliers, start day, names,
 * event toggles, citizens, emblem and difficulty. The same live object is written into save data.
 * Apart from deserialization, values change only through the Load methods, and four of those also
 * raise an event that UI can follow. Zenject calls Inject after field injection; it fills every
 * value from GameCustomizeConfig defaults and subscribes to scene changes, so entering the "Main"
 * scene resets the values again. Dispose removes that subscription.
 */
using System;
using Serialization;
using ZenjectExtensions.Installers;
using Zenject;

namespace GameCustomization
{
    [Serializable]
    public class GameCustomize : IDisposable
    {
        /// <summary>
        /// JsonProperty on these private-setter properties lets Json.NET set them when reading a
        /// save, while other code can only change them through the Load methods.
        /// </summary>
        [Newtonsoft.Json.JsonProperty] public float PeopleCountMultiplier { get; private set; }
        [Newtonsoft.Json.JsonProperty] public float ResourcesFoundQuantityMultiplier { get; private set; }
        [Newtonsoft.Json.JsonProperty] public float HordeSizeMultiplier { get; private set; }
        [Newtonsoft.Json.JsonProperty] public int InitialDayOfYear { get; private set; }
        [Newtonsoft.Json.JsonProperty] public string ZoneName { get; private set; }
        [Newtonsoft.Json.JsonProperty] public string CharacterName { get; private set; }
        [Newtonsoft.Json.JsonProperty] public bool TutorialEvents { get; private set; }
        [Newtonsoft.Json.JsonProperty] public bool StoryEvents { get; private set; }
        [Newtonsoft.Json.JsonProperty] public CitizensCustomization.CitizensData Citizens { get; private set; }
        [Newtonsoft.Json.JsonProperty] public Emblem.EmblemData Emblem { get; private set; }
        /// <summary>
        /// Difficulty is stored as its int value in the serialized private field and is cast back
        /// to the enum on each read.
        /// </summary>
        public DifficultyLevelCalculator.DifficultyLevel DifficultyLevel =>
            (DifficultyLevelCalculator.DifficultyLevel) _difficultyLevel;
        [Newtonsoft.Json.JsonProperty] private int _difficultyLevel;
        
        /// <summary>
        /// Zenject fills this field before the [Inject] method runs, and Initialize depends on it.
        /// </summary>
        [Inject] private GameCustomizeConfig _gameCustomizeConfig;
        
        public event Action<bool> OnLoadTutorialEvents;
        public event Action<bool> OnLoadStoryEvents;
        public event Action<Emblem.EmblemData> OnLoadEmblem;
        public event Action<string> OnZoneNameChanged;

        public void Dispose()
        {
            ScenesManager.SceneChanged -= OnSceneChange;
        }

        private void OnSceneChange(string sceneName)
        {
            // Only the scene named "Main" resets the values to defaults; any other scene change
            // leaves them as they are.
            if (sceneName == "Main")
            {
                Initialize();
            }
        }

        [Inject]
        public void Inject()
        {
            Initialize();
            ScenesManager.SceneChanged += OnSceneChange;
        }

        private void Initialize()
        {
            LoadPeopleSettings(_gameCustomizeConfig.peopleSettings.defaultAmount);
            LoadResourcesSettings(_gameCustomizeConfig.resourcesSettings.defaultAmount);
            LoadHordeSettings(_gameCustomizeConfig.hordesNumberSettings.defaultAmount);
            // The names start as fixed strings; NamesSettings overwrites them through its input
            // field listeners.
            LoadCharacterName("Test");
            LoadZoneName("Infection Free Zone");
            LoadStartMonthSettings(_gameCustomizeConfig.startMonthSettings.GetDefault().dayOfYear);
            // The tutorial default comes from EventModeHandler rather than the config, the same
            // source TutorialEvents uses for its toggle.
            LoadTutorialEvents(EventModeHandler.GetTutorialModeState);
            LoadStoryEvents(_gameCustomizeConfig.storyEvents.defaultActive);
            // Difficulty always starts at Medium; there is no config default for it.
            LoadDifficultyLevel(DifficultyLevelCalculator.DifficultyLevel.Medium); 
            LoadEmblem(_gameCustomizeConfig.emblem.defaultData);
        }

        public void LoadPeopleSettings(float people)
        {
            PeopleCountMultiplier = people;
        }

        public void LoadResourcesSettings(float multiplier)
        {
            ResourcesFoundQuantityMultiplier = multiplier;
        }

        public void LoadHordeSettings(float multiplier)
        {
            HordeSizeMultiplier = multiplier;
        }

        public void LoadCharacterName(string name)
        {
            CharacterName = name;
        }

        public void LoadZoneName(string name)
        {
            ZoneName = name;
            // The zone name, tutorial, story and emblem setters raise their event after storing,
            // so listeners read the new value; the other setters raise nothing.
            OnZoneNameChanged?.Invoke(name);
        }

        public void LoadStartMonthSettings(int dayOfYear)
        {
            InitialDayOfYear = dayOfYear;
        }

        public void LoadTutorialEvents(bool tutorialEvents)
        {
            TutorialEvents = tutorialEvents;
            OnLoadTutorialEvents?.Invoke(tutorialEvents);
        }

        public void LoadStoryEvents(bool storyEvents)
        {
            StoryEvents = storyEvents;
            OnLoadStoryEvents?.Invoke(storyEvents);
        }

        public void LoadCitizens(CitizensCustomization.CitizensData citizens)
        {
            Citizens = citizens;
        }

        public void LoadEmblem(Emblem.EmblemData emblemData)
        {
            Emblem = emblemData;
            OnLoadEmblem?.Invoke(emblemData);
        }

        public void LoadDifficultyLevel(DifficultyLevelCalculator.DifficultyLevel level)
        {
            _difficultyLevel = (int) level;
        }
    }
}
