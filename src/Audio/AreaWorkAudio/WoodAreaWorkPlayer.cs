/*
 * Adds a one-shot tree-fall sound to area work audio. After the base class registers the area,
 * HandleTreeFall is subscribed to the fall event of each tree gathered by one of the area's
 * GatherResourcesWork entries. The handler plays the sound at the tree's position.
 */
using FMODUnity;
using Gameplay.ObjectOnMap;
using Gameplay.Units.Workers;
using Gameplay.Units.Workers.WorkSystem.Works;
using UnityEngine;
using Tree = Gameplay.ObjectOnMap.Tree;

namespace Audio.AreaWorkAudio
{
    public class WoodAreaWorkPlayer : AreaWorkPlayer
    {
        [SerializeField] private EventReference treeFallEventReference;

        public override void OnAreaWorkCreated(AreaWork areaWork)
        {
            base.OnAreaWorkCreated(areaWork);

            foreach (var work in areaWork.Works)
            {
                if(work is GatherResourcesWork gatherWork)
                {
                    if(gatherWork.GatherableObject is Tree tree)
                    {
                        tree.OnTreeFall += HandleTreeFall;
                    }
                }
            }
        }

        private void HandleTreeFall(Tree tree)
        {
            // Unity's overloaded bool check treats destroyed objects as false, so a tree destroyed
            // before the callback plays nothing.
            if (tree && tree.transform)
            {
                RuntimeManager.PlayOneShot(treeFallEventReference.Guid, tree.transform.position);
            }
        }
    }
}
