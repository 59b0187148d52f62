/*
 * Plays recorded radio-message voices through one FMOD event with programmer sounds. Init starts a
 * coroutine that, for each message, probes up to five numbered audio-table entries and groups
 * those with positive duration by message. PlayRvoice picks one of them at random and starts the
 * event; FMOD then calls a static callback, which reaches the loaded sounds through the most
 * recently initialised player, supplies the sound when FMOD asks for it, and frees the user-data
 * handle when the event is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using MapOperator.Runtime.Utils.Extensions;
using ScriptableObjectScripts.Radio;
using FMOD;
using FMODUnity;
using FMOD.Studio;
using Core;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace Audio
{
    public class FmodRvoicePlayer
    {
        /// <summary>
        /// Sounds by audio id, built as the message id, an underscore and a number; the callback
        /// resolves ids here.
        /// </summary>
        private Dictionary<string, FmodSoundInfo> _rvoiceSoundsDict = new ();
        /// <summary>
        /// Sounds per message, filled only from ids that loaded with positive duration.
        /// </summary>
        private Dictionary<Radio.RadioMessage, List<FmodSoundInfo>> _messageSounds = new ();

        private EventInstance _rvoiceEvent;
        private EVENT_CALLBACK _rvoiceCallback;
        /// <summary>
        /// The callback is static, so it reaches instance data through the player set by the latest
        /// Init.
        /// </summary>
        private static FmodRvoicePlayer _activePlayer;
        
        private const string Path = "event:/Transmissions/Rvoice";
        private const int HowManySoundsForRvoice = 5;

        private RadioMessages _radioMessages;

        private CoroutineRunner _coroutineRunner;

        public void Init(RadioMessages radioMessages, CoroutineRunner coroutineRunner)
        {
            _radioMessages = radioMessages;
            _activePlayer = this;
            
            // Keeping the delegate in a field keeps it referenced while FMOD can call it.
            _rvoiceCallback = DialogueEventCallback;
            _coroutineRunner = coroutineRunner;
            
            _coroutineRunner.StartCoroutine(LoadAudioForRadioMessages(_radioMessages));
        }

        public IEnumerator LoadAudioForRadioMessages(RadioMessages radioMessages)
        {
            _rvoiceSoundsDict.Clear();
            
            foreach (var radioMessage in radioMessages.listRadioMessages)
            {
                // Example: message "m" tries "m_1" through "m_5"; if only "m_1" and "m_3" load,
                // the message gets a two-entry list.
                for (int i = 1; i <= HowManySoundsForRvoice; i++)
                {
                    var audioId = radioMessage.id + "_" + i;
                    yield return FmodHelper.GetFmodSoundInfo(audioId, FmodSoundInfoCallback);
                    
                    // Only ids the callback accepted are in the dictionary, so missing or empty
                    // entries are skipped here.
                    if (_rvoiceSoundsDict.ContainsKey(audioId))
                    {
                        AddSoundToRadioMessageDict(_rvoiceSoundsDict[audioId], radioMessage);
                    }
                }
            }
        }

        private void FmodSoundInfoCallback(FmodSoundInfo fmodSoundInfo)
        {
            // Zero-duration results are ignored; adding an id already present throws, as
            // Dictionary.Add rejects duplicate keys.
            if (fmodSoundInfo.Duration > 0)
            {
                _rvoiceSoundsDict.Add(fmodSoundInfo.Id, fmodSoundInfo);
            }
        }

        public bool HasSound(Radio.RadioMessage radioMessage)
        {
            return _messageSounds.ContainsKey(radioMessage);
        }

        /// <summary>
        /// Call only when HasSound is true: a message with no loaded sounds makes the dictionary
        /// lookup throw. Each call creates a new event instance and stores it, replacing the
        /// previous handle.
        /// </summary>
        public FmodSoundInfo PlayRvoice(Radio.RadioMessage radioMessage)
        {
            var fmodSoundInfo = _messageSounds[radioMessage].GetRandom();

            _rvoiceEvent = RuntimeManager.CreateInstance(Path);
            FmodHelper.PlayFromAudioTable(fmodSoundInfo.Id, _rvoiceEvent, _rvoiceCallback);

            return fmodSoundInfo;
        }

        [AOT.MonoPInvokeCallback(typeof(EVENT_CALLBACK))]
        private static RESULT DialogueEventCallback(EVENT_CALLBACK_TYPE type, IntPtr instancePtr, IntPtr parameterPtr)
        {
            var instance = new EventInstance(instancePtr);
            
            instance.getUserData(out var message);
            var objectHandle = GCHandle.FromIntPtr(message);
            // The user data is a GCHandle whose target is read as a file name or an audio-table
            // key.
            var fileName = objectHandle.Target as string;
            
            switch (type)
            {
                case EVENT_CALLBACK_TYPE.DESTROYED:
                    // The handle is freed only here, when the event is destroyed.
                    objectHandle.Free();
                    break;
                case EVENT_CALLBACK_TYPE.CREATE_PROGRAMMER_SOUND:
                    var soundInfoFlags = MODE.LOOP_NORMAL | MODE.CREATECOMPRESSEDSAMPLE | MODE.NONBLOCKING;
                    var parameter =
                        (PROGRAMMER_SOUND_PROPERTIES)Marshal.PtrToStructure(parameterPtr,
                                                                            typeof(PROGRAMMER_SOUND_PROPERTIES));

                    // Names containing a dot are loaded as files from StreamingAssets; any other
                    // name must already be a key of the active player's dictionary.
                    if (!string.IsNullOrEmpty(fileName) && fileName.Contains("."))
                    {
                        if (RuntimeManager.CoreSystem.createSound(Application.streamingAssetsPath + "/" + fileName,
                                                                  soundInfoFlags,
                                                                  out var sound) ==
                            RESULT.OK)
                        {
                            parameter.sound = sound.handle;
                            // -1 marks no subsound, so the whole created sound plays; table sounds
                            // use their stored subsound index instead.
                            parameter.subsoundIndex = -1;
                            Marshal.StructureToPtr(parameter, parameterPtr, false);
                        }
                    }
                    else
                    {
                        var fmodSound = _activePlayer._rvoiceSoundsDict[fileName];
                        parameter.sound = fmodSound.Sound.handle;
                        parameter.subsoundIndex = fmodSound.SubSoundIndex;
                        Marshal.StructureToPtr(parameter, parameterPtr, false);
                    }

                    break;
            }

            // OK is returned for every callback type, including a failed file load.
            return RESULT.OK;
        }

        private void AddSoundToRadioMessageDict(FmodSoundInfo  rvoiceSound, Radio.RadioMessage radioMessage)
        {
            if (!_messageSounds.ContainsKey(radioMessage))
            {
                _messageSounds.Add(radioMessage, new List<FmodSoundInfo>());
            }
            _messageSounds[radioMessage].Add(rvoiceSound);
        }
    }
}
