/*
 * Restores combat stances for squads and other groups after they have been re-created on load. It
 * saves nothing itself, because the stances travel inside the squads' and groups' serialized info.
 * Each live group is matched by Id to its first saved entry, and its stances are added only when
 * the group uses stances and the saved list is not null.
 */
using System.Collections.Generic;
using Gameplay.Rebuilding;
using Gameplay.Units;
using Gameplay.Units.Enemy;
using Serialization.Data;

namespace Serialization.SaveLoaders
{
    public class StancesLoader : SerializableType
    {
        [Zenject.Inject] private SquadsController _squadsController;
        [Zenject.Inject] private GroupsController _groupsController;
        
        public override void InitSerializedObjectInfo(OnSaveSignal saveSignal)
        {
        }

        public override void Load()
        {
            LoadSquadsStances();
            LoadOtherGroupsStances();
        }

        void LoadSquadsStances()
        {
            LoadGroupsStances(
                _squadsController.Squads,
                SaveHandler.SaveData.SquadsControllerSerialized.SquadsInfo
            );
        }

        void LoadOtherGroupsStances()
        {
            LoadGroupsStances(
                _groupsController.Groups, 
                SaveHandler.SaveData.GroupsControllerSerialized.GroupsInfos
            );
        }

        /// <summary>
        /// For each live group, only the first saved entry with the same Id is applied. Live groups
        /// without a saved entry keep their current stances.
        /// </summary>
        private void LoadGroupsStances(IReadOnlyList<Group> groups, List<GroupSerializedInfo> groupsSerialized)
        {
            foreach (var group in groups)
            {
                foreach (var serialized in groupsSerialized)
                {
                    if (serialized.Id != group.Id)
                    {
                        continue;   
                    }

                    LoadGroupStances(group, serialized);
                    
                    break;
                }
            }
        }

        void LoadGroupStances(Group loadedGroup, GroupSerializedInfo groupInfo)
        {
            if (loadedGroup.StancesHandler.UseStances == false)
            {
                return;
            }

            if (groupInfo.Stances == null)
            {
                return;
            }

            // Stances are added one by one with their saved active flag. No existing stances are
            // cleared first.
            foreach (SerializedStance serializedStance in groupInfo.Stances)
            {
                loadedGroup.StancesHandler.AddLoadedStance(serializedStance.Id, serializedStance.IsActive);
            }
        }
    }
}
