/*
 * Signal payloads for saving: OnSaveSignal hands the SaveData being written to its subscribers,
 * and OnSavedSignal carries only the SaveOverriden flag.
 */
namespace Serialization
{
    public struct OnSaveSignal
    {
        public readonly SaveData SaveData;
        
        public OnSaveSignal(SaveData saveData)
        {
            this.SaveData = saveData;
        }
    }

    public readonly struct OnSavedSignal
    {
        public readonly bool SaveOverriden;
        
        public OnSavedSignal(bool saveOverriden)
        {
            SaveOverriden = saveOverriden;
        }
    }
}
