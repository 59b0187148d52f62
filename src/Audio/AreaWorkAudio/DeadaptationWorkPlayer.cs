/*
 * Structure work audio for de-adaptation. Only DeadaptationWork updates its structure's event: the
 * event pauses at zero workers, and otherwise AmountParameter receives the worker count.
 * Unregistered structures are ignored.
 */
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Workers.WorkSystem.Works;
using UnityEngine;

namespace Audio.AreaWorkAudio
{
    public class DeadaptationWorkPlayer : StructureWorkPlayer
    {
        protected override void UpdateAudioSpawner(WorkBase workBase, int currWorkersInArea)
        {
            if (workBase is not DeadaptationWork deadaptationWork)
                return;
            
            if (!StructuresEventInstances.ContainsKey(deadaptationWork.Structure))
                return;
            
            var wasPaused = StructuresEventInstances[deadaptationWork.Structure];
            wasPaused.setPaused(currWorkersInArea == 0);
            wasPaused.setParameterByName(AmountParameter, currWorkersInArea);
        }
    }
}
