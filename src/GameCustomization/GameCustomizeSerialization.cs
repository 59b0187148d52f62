/*
 * Connects GameCustomize to the save system. On save, it puts the live GameCustomize object into
 * the save data. On load, it replays each stored value through the matching Load method, so the
 * events for zone name, tutorial, story and emblem fire just as they do after a player edit.
 */
using Serialization;
using Zenject;

namespace GameCustomization
{
    public class GameCustomizeSerialization : SerializableType
    {
        private readonly GameCustomize _customize;

        [Inject]
        public GameCustomizeSerialization(GameCustomize customize)
        {
            _customize = customize;
        }
        
        public override void InitSerializedObjectInfo(OnSaveSignal saveSignal)
        {
            // GameCustomize is a class, so this stores a reference to the live object, not a
            // snapshot of its values.
            saveSignal.SaveData.GameCustomizeSerialized = _customize;
        }

        public override void Load()
        {
            _customize.LoadPeopleSettings(SaveHandler.SaveData.GameCustomizeSerialized.PeopleCountMultiplier);
            _customize.LoadResourcesSettings(SaveHandler.SaveData.GameCustomizeSerialized.ResourcesFoundQuantityMultiplier);
            _customize.LoadHordeSettings(SaveHandler.SaveData.GameCustomizeSerialized.HordeSizeMultiplier);
            _customize.LoadCharacterName(SaveHandler.SaveData.GameCustomizeSerialized.CharacterName);
            _customize.LoadZoneName(SaveHandler.SaveData.GameCustomizeSerialized.ZoneName);
            _customize.LoadStartMonthSettings(SaveHandler.SaveData.GameCustomizeSerialized.InitialDayOfYear);
            _customize.LoadTutorialEvents(SaveHandler.SaveData.GameCustomizeSerialized.TutorialEvents);
            _customize.LoadStoryEvents(SaveHandler.SaveData.GameCustomizeSerialized.StoryEvents);
            // DifficultyLevel is read through the enum property and stored back as its int value.
            _customize.LoadDifficultyLevel(SaveHandler.SaveData.GameCustomizeSerialized.DifficultyLevel);
            _customize.LoadEmblem(SaveHandler.SaveData.GameCustomizeSerialized.Emblem);
        }
    }
}
