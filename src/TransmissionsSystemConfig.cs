/*
 * Config asset for the transmission system. It references the reminder container and sets a
 * reminder interval (10 by default) and a maximum reminder count for auto-complete (2 by default),
 * each exposed through a read-only property.
 */
using JutsuGamesConfig.Runtime;
using TransmissionSystem;
using UnityEngine;

[CreateAssetMenu(menuName = "Configs/Gameplay/" + nameof(TransmissionsSystemConfig), fileName = nameof(TransmissionsSystemConfig))]
public class TransmissionsSystemConfig : Config
{
    public GenericReminderContainer GenericReminderContainer => _reminderContainer;
    public float ReminderInterval => reminderInterval;
    public int AutoCompleteMaxReminderCount => autoCompleteMaxReminderCount;

    [SerializeField] private GenericReminderContainer _reminderContainer;
    [SerializeField] private float reminderInterval = 10f;
    [SerializeField] private int autoCompleteMaxReminderCount = 2;
}
