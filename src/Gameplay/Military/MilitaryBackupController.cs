/*
 * Runs a cooldown-gated request system that the event scripts call through
 * StartMilitaryBackupSystem. When the cooldown is 0, a request starts the accept event and
 * restarts the cooldown. While the cooldown is running, a request starts one of the decline
 * events, cycling through them. CustomUpdate counts the cooldown down only while the
 * "military_backup_system" content state is unlocked, and fires the ready event when it runs out.
 * The cooldown and decline index go into the save data and come back on load.
 */
using System;
using Controllers;
using Controllers.Time;
using EventsSystem;
using JetBrains.Annotations;
using Serialization;
using Zenject;

namespace Gameplay.Military
{
    public class MilitaryBackupController : SerializableType, IInitializable, IUpdatable
    {
        private const string ContentStateId = "military_backup_system";
        private const string LogTag = "Military Backup";
        
        [Inject] private MilitaryBackupConfig _config;
        [Inject] private EventsSystem.EventsSystemController _eventsSystemController;
        private ContentStateController _contentStateController;
        
        /// <summary>
        /// Mirrors the content unlock. It is refreshed on init, on load and on each content-state
        /// change.
        /// </summary>
        private bool _active;

        private float _cooldown;
        private int _declineIndex;

        [Serializable]
        public class SerializedInfo
        {
            public float Cooldown;
            public int DeclineIndex;
        }

        /// <summary>
        /// Reads SaveHandler.SaveData, so save data must exist before Zenject initializes this.
        /// </summary>
        public void Initialize()
        {
            CheckContentState();
            _contentStateController.OnContentStateChanged += OnContentStateChange;
        }

        public override void Dispose()
        {
            base.Dispose();
            _contentStateController.OnContentStateChanged -= OnContentStateChange;
        }
        
        private void OnContentStateChange(ContentState contentState)
        {
            if (contentState.Id == ContentStateId)
            {
                _active = contentState.Unlocked;
            }
        }
        
        public void CustomUpdate()
        {
            DecreaseCooldown();
        }

        private void DecreaseCooldown()
        {
            if (!_active)
            {
                return;
            }

            // Once clamped to exactly 0, the cooldown stops decreasing, so the ready event fires
            // only once per cooldown.
            if (_cooldown != 0)
            {
                _cooldown -= TimeController.GameplayDeltaTime;
            }

            // Example: cooldown 0.5 and delta 1 gives -0.5, which is clamped to 0 and starts
            // ReadyEvent.
            if (_cooldown < 0f)
            {
                _cooldown = 0f;
                _eventsSystemController.StartEventDraft(_config.ReadyEvent);
            }
        }

        /// <summary>
        /// Called from the event scripting system
        /// </summary>
        [UsedImplicitly]
        public bool StartMilitaryBackupSystem()
        {
            LogPrinter.PrintLogEditor($"StartMilitaryBackupSystem invoked : Cooldown {_cooldown}", LogTag, null, true);
            EventDraft eventDraft;

            // The index is advanced before use. From a fresh 0, the first decline uses index 1.
            // With 3 declines, index 2 steps to 3 and wraps to 0.
            if (_cooldown > 0f)
            {
                _declineIndex++; 
                
                if (_declineIndex >= _config.DeclineEvents.Length)
                {
                    _declineIndex = 0;
                }

                eventDraft = _config.DeclineEvents[_declineIndex];
                LogPrinter.PrintLogEditor($"Decline event with index {_declineIndex}", LogTag, null, true);
            }
            else
            {
                _cooldown = _config.CooldownGts;
                eventDraft = _config.AcceptEvent;
                LogPrinter.PrintLogEditor("Accept event", LogTag, null, true);
                LogPrinter.PrintLogEditor($"Cooldown set to {_cooldown}", LogTag, null, true);
            }

            // On the accept path the cooldown has already been restarted before this check.
            if (eventDraft == null)
            {
                LogPrinter.PrintLogEditor("Empty event draft in config", LogTag, null, true);
                return false;
            }
            
            _eventsSystemController.StartEventDraft(eventDraft);
            return true;
        }
        
        public override void InitSerializedObjectInfo(OnSaveSignal saveSignal)
        {
            saveSignal.SaveData.MilitaryBackupControllerSerialized = Serialize();
        }

        /// <summary>
        /// Refreshes _contentStateController from the loaded save before reading the serialized
        /// values.
        /// </summary>
        public override void Load()
        {
            CheckContentState();
            Deserialized(SaveHandler.SaveData.MilitaryBackupControllerSerialized);
        }

        private void CheckContentState()
        {
            _contentStateController = SaveHandler.SaveData.ContentStateController;
            _active = _contentStateController.IsContentUnlocked(ContentStateId);
        }

        private SerializedInfo Serialize()
        {
            return new SerializedInfo { Cooldown = _cooldown, DeclineIndex = _declineIndex};
        }

        private void Deserialized(SerializedInfo info)
        {
            // Missing save info resets both the cooldown and the index to 0.
            _cooldown = info is { } ? info.Cooldown : 0f;
            _declineIndex = info is { } ? info.DeclineIndex : 0;
        }
    }
}
