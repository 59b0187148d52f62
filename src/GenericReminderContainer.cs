/*
 * Stores a list of reminder ids per speaker and picks from those lists at random. Speaker ids are
 * lowercased on every add and lookup, so speaker keys match regardless of case, while reminder ids
 * keep their case.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "GenericReminderContainer", menuName = "SELROZO/Transmission/GenericReminderContainer")]
public class GenericReminderContainer : SerializedScriptableObject
{
    [SerializeField] private Dictionary<string, List<string>> speakersGenericReminders;

    public void AddReminder(string speakerID, string reminderID)
    {
        // Creates the dictionary on first add if the serialized one is missing.
        speakersGenericReminders ??= new Dictionary<string, List<string>>();

        string lowBaseSpeakerID = speakerID.ToLower();
        if (!speakersGenericReminders.ContainsKey(lowBaseSpeakerID))
        {
            speakersGenericReminders.Add(lowBaseSpeakerID, new List<string>());
        }

        // A duplicate reminder id for the same speaker is ignored, so each list holds distinct
        // ids.
        if (!speakersGenericReminders[lowBaseSpeakerID].Contains(reminderID))
        {
            speakersGenericReminders[lowBaseSpeakerID].Add(reminderID);
        }
    }
    
    public ICollection<string> GetSpeakerReminders(string speakerID)
    {
        string lowBaseSpeakerID = speakerID.ToLower();

        if (!speakersGenericReminders.ContainsKey(lowBaseSpeakerID))
        {
            // An unknown speaker returns null. Otherwise the stored list itself is returned, so a
            // caller that changes it changes the container's data.
            return null;
        }
        
        return speakersGenericReminders[lowBaseSpeakerID];
    }
    
    public string GetRandomReminder(string speakerID)
    {
        string lowBaseSpeakerID = speakerID.ToLower();
        if (!speakersGenericReminders.ContainsKey(lowBaseSpeakerID))
        {
            // Unknown speakers give an empty string. Random.Range with int bounds excludes the
            // upper bound, so for a list of 3 the index is 0, 1 or 2.
            return string.Empty;
        }
        
        return speakersGenericReminders[lowBaseSpeakerID][Random.Range(0, speakersGenericReminders[lowBaseSpeakerID].Count)];
    }
    
    public int GetRandomReminderIndex(string speakerID, int recentSelectedIndex)
    {
        string lowBaseSpeakerID = speakerID.ToLower();

        int index = 0;
        
        // With a single reminder, index 0 is returned at once, because the loop below could never
        // find a different index.
        if (speakersGenericReminders[lowBaseSpeakerID].Count == 1)
        {
            return index;
        }

        // Redraws until the index differs from recentSelectedIndex, so the same reminder is not
        // picked twice in a row. With 3 reminders and a recent index of 1, only 0 or 2 can come
        // back.
        do
        {
            index = Random.Range(0, speakersGenericReminders[lowBaseSpeakerID].Count);
            
        } while (recentSelectedIndex == index);

        return index;
    }

    /// <summary>
    /// This and GetRandomReminderIndex index the dictionary directly and throw for an unknown
    /// speaker; ContainsSpeaker can be checked first.
    /// </summary>
    public string GetReminderByIndex(string speakerID, int index)
        => speakersGenericReminders[speakerID.ToLower()][index];

    public bool ContainsSpeaker(string speakerID)
        => speakersGenericReminders.ContainsKey(speakerID.ToLower());

    private void InspectorClear()
    {
        speakersGenericReminders.Clear();
    }
}
