/*
 * Structure work audio for building. Only BuildStructureWork updates its structure's event: the
 * event pauses at zero workers, and otherwise AmountParameter receives the worker count.
 * Structures that were not registered through OnWorkStarted are ignored.
 */
using FMOD.Studio;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Workers.WorkSystem.Works;
using UnityEngine;
using Gameplay.Rebuilding;

namespace Audio.AreaWorkAudio
{
    public class BuildWorkPlayer : StructureWorkPlayer
    {
        protected override void UpdateAudioSpawner(WorkBase workBase, int currWorkersInArea)
        {
            if (workBase is not BuildStructureWork buildStructureWork)
                return;
            
            if (!StructuresEventInstances.ContainsKey(buildStructureWork.Structure))
                return;
            
            var wasPaused = StructuresEventInstances[buildStructureWork.Structure];
            wasPaused.setPaused(currWorkersInArea == 0);
            wasPaused.setParameterByName(AmountParameter, currWorkersInArea);
        }
    }
}
