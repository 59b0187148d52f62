/*
 * Structure work audio for deconstruction. Only DeconstructWork updates its structure's event: the
 * event pauses at zero workers, and otherwise AmountParameter receives the worker count.
 * Structures that were not registered through OnWorkStarted are ignored.
 */
using FMOD.Studio;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Workers;
using Gameplay.Units.Workers.WorkSystem.Works;
using UnityEngine;
using Gameplay.Rebuilding;

namespace Audio.AreaWorkAudio
{
    public class DeconstructWorkPlayer : StructureWorkPlayer
    {
        protected override void UpdateAudioSpawner(WorkBase workBase, int currWorkersInArea)
        {
            if (workBase is not DeconstructWork deconstructWork)
                return;

            if (!StructuresEventInstances.ContainsKey(deconstructWork.Structure))
                return;
            
            var wasPaused = StructuresEventInstances[deconstructWork.Structure];
            wasPaused.setPaused(currWorkersInArea == 0);
            wasPaused.setParameterByName(AmountParameter, currWorkersInArea);
        }
    }
}
