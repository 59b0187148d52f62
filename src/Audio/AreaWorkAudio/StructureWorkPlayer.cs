/*
 * Base class for playing one looping FMOD event per structure while work on it runs. OnWorkStarted
 * creates and positions the event once per structure, then subscribes the subclass's
 * UpdateAudioSpawner to the structure's current work. OnWorkFinished fades the event out and
 * unsubscribes. Subclasses decide which work types they react to and how the worker count sets the
 * pause state and AmountParameter. Construct must run before any other call, because it creates
 * the dictionary they all use.
 */
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using Gameplay.Rebuilding;
using Gameplay.Units.Player.Workers.WorkSystem;
using UnityEngine;

namespace Audio.AreaWorkAudio
{
    public abstract class StructureWorkPlayer : MonoBehaviour
    {
        [SerializeField] private EventReference eventReference;
        
        protected Dictionary<Structure, EventInstance> StructuresEventInstances;

        protected const string AmountParameter = "AmountParameter";

        public void Construct()
        {
            StructuresEventInstances = new Dictionary<Structure, EventInstance>();
        }

        public void OnWorkStarted(Structure structure)
        {
            // A structure already tracked keeps its playing instance; no second one is started.
            if (!StructuresEventInstances.ContainsKey(structure))
            {
                var newInstance = RuntimeManager.CreateInstance(eventReference);
                newInstance.start();
                newInstance.set3DAttributes(RuntimeUtils.To3DAttributes(structure.transform.position));
                StructuresEventInstances.Add(structure, newInstance);
            }
            
            // Subscribes to whatever work the structure holds now and applies its worker count at
            // once, so the event starts in the right pause state.
            structure.CurrentWork.OnWorkersExecutingWorkChange += UpdateAudioSpawner;
            structure.CurrentWork.OnWorkersCountChange += UpdateAudioSpawner;
            UpdateAudioSpawner(structure.CurrentWork, structure.CurrentWork.WorkersWorking);
        }

        private void OnDestroy()
        {
            foreach (var eventInstance in StructuresEventInstances.Values)
            {
                FmodHelper.StopAndRelease(eventInstance, FMOD.Studio.STOP_MODE.IMMEDIATE);
            }

            // Clearing drops the released handles so nothing later uses them.
            StructuresEventInstances.Clear();
        }

        public void OnWorkFinished(Structure structure)
        {
            if (!StructuresEventInstances.ContainsKey(structure))
            {
                return;
            }
            
            FmodHelper.StopAndRelease(StructuresEventInstances[structure], FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            
            
            StructuresEventInstances.Remove(structure);

            // The structure may no longer hold a work. In that case there is nothing to
            // unsubscribe from once the event is released.
            if (structure.CurrentWork == null)
            {
                return;
            }
            
            structure.CurrentWork.OnWorkersExecutingWorkChange -= UpdateAudioSpawner;
            structure.CurrentWork.OnWorkersCountChange -= UpdateAudioSpawner;
        }

        /// <summary>
        /// The shown implementations ignore works of other types and structures that are not in the
        /// dictionary.
        /// </summary>
        protected abstract void UpdateAudioSpawner(WorkBase workBase, int currWorkersInArea);

        public void Pause()
        {
            foreach (var eventInstance in StructuresEventInstances.Values)
            {
                eventInstance.setPaused(true);
            }
        }

        public void Unpause()
        {
            foreach (var structure in StructuresEventInstances.Keys)
            {
                // Structures without a current work keep their event paused.
                if (structure.CurrentWork != null)
                    UpdateAudioSpawner(structure.CurrentWork, structure.CurrentWork.WorkersWorking);
            }
        }
    }
}
