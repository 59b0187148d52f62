/*
 * Plays one looping FMOD event per area work, placed at the work's position. The event is paused
 * or playing depending on how many workers are on the work. Construct must run first, because it
 * creates the dictionary that registration, removal, pausing and OnDestroy all use.
 * OnAreaWorkCreated starts the event and subscribes UpdateAudioSpawner to the work's two worker
 * events. OnAreaWorkRemoved fades the event out and unsubscribes.
 */
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using Gameplay.Units.Workers;
using UnityEngine;
using Gameplay.Units.Player.Workers.WorkSystem;
using STOP_MODE = FMOD.Studio.STOP_MODE;

namespace Audio.AreaWorkAudio
{
    public class AreaWorkPlayer : MonoBehaviour
    {
        [SerializeField] private EventReference eventReference;
        
        protected Dictionary<AreaWork, EventInstance> AreaWorksEventInstances;
        
        private const string AmountParameter = "AmountParameter";

        public void Construct()
        {
            AreaWorksEventInstances = new Dictionary<AreaWork, EventInstance>();
        }

        public virtual void OnAreaWorkCreated(AreaWork areaWork)
        {
            var newInstance = RuntimeManager.CreateInstance(eventReference);
            newInstance.start();
            newInstance.set3DAttributes(RuntimeUtils.To3DAttributes(areaWork.GetPosition()));

            // Dictionary.Add throws if this area work is already registered, so a repeated
            // registration fails here.
            AreaWorksEventInstances.Add(areaWork, newInstance);
            
            areaWork.OnWorkersExecutingWorkChange += UpdateAudioSpawner;
            areaWork.OnWorkersCountChange += UpdateAudioSpawner;
            // Applies the current worker count at once, so the new event starts paused or playing
            // without waiting for a worker event.
            UpdateAudioSpawner(areaWork, areaWork.WorkersWorking);
        }

        public void OnAreaWorkRemoved(AreaWork areaWork)
        {
            // The indexer throws if the area work was never registered or was already removed.
            FmodHelper.StopAndRelease(AreaWorksEventInstances[areaWork], STOP_MODE.ALLOWFADEOUT);
            AreaWorksEventInstances.Remove(areaWork);

            areaWork.OnWorkersExecutingWorkChange -= UpdateAudioSpawner;
            areaWork.OnWorkersCountChange -= UpdateAudioSpawner;
        }

        private void OnDestroy()
        {
            foreach (var eventInstance in AreaWorksEventInstances.Values)
            {
                FmodHelper.StopAndRelease(eventInstance, STOP_MODE.IMMEDIATE);
            }
        }

        protected void UpdateAudioSpawner(WorkBase workBase, int currWorkersInArea)
        {
            if (workBase is not AreaWork areaWork)
                return;
            
            if (!AreaWorksEventInstances.ContainsKey(areaWork))
                return;
            
            var wasPaused = AreaWorksEventInstances[areaWork];
            // The event pauses when nobody works or the area has no works left. For example, 3
            // workers on 2 works play, with AmountParameter set to 3.
            wasPaused.setPaused(currWorkersInArea == 0 || areaWork.Works.Count == 0);
            wasPaused.setParameterByName(AmountParameter, currWorkersInArea);
        }

        public void Pause()
        {
            foreach (var eventInstance in AreaWorksEventInstances.Values)
            {
                eventInstance.setPaused(true);
            }
        }

        public void Unpause()
        {
            // Recomputes each instance's state instead of unpausing all of them, so areas with no
            // workers stay silent.
            foreach (var areaWork in AreaWorksEventInstances.Keys)
            {
                UpdateAudioSpawner(areaWork, areaWork.WorkersWorking);
            }
        }
    }
}
