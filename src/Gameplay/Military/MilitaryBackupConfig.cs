/*
 * Designer asset holding the event drafts and cooldown used by MilitaryBackupController.
 */
using EventsSystem;
using JutsuGamesConfig.Runtime;
using UnityEngine;

namespace Gameplay.Military
{
    [CreateAssetMenu(fileName = "MilitaryBackupConfig", menuName = "Configs/MilitaryBackup", order = 0)]
    public class MilitaryBackupConfig : Config
    {
        public EventDraft[] DeclineEvents;
        public EventDraft AcceptEvent;
        public EventDraft ReadyEvent;
        /// <summary>
        /// Restarted on each accepted request and counted down by gameplay delta time.
        /// </summary>
        public float CooldownGts = 7200f;
    }
}
