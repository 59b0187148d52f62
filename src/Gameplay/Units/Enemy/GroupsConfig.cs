/*
 * Config asset holding the group prefabs, the list of group drafts and the collider size limits,
 * with lookup of a draft by its name.
 */
using System.Linq;
using Gameplay.Units.Virtual;
using JutsuGamesConfig.Runtime;
using UnityEngine;
using Utilities.Extensions;

namespace Gameplay.Units.Enemy
{
    [CreateAssetMenu(menuName = "Selrozo/GroupsConfig", fileName = nameof(GroupsConfig), order = 0)]
    public class GroupsConfig : Config
    {
        public Group Prefab;
        public VirtualGroup VirtualGroupPrefab;

        public GroupDraft[] GroupDrafts;
        public const string PlayerGroupName = "player";
        public float MaxColliderSize = 20;
        public float MinColliderSize = 2;
        public GroupDraft GetDraftByName(string name)
        {
            // Returns the first draft whose name matches exactly, case included, or null when no
            // draft matches.
            return GroupDrafts.FirstOrDefault(d => d.name.Equals(name));
        }
        

        private void OnValidate()
        {
            GetDraftByName(PlayerGroupName);
        }
    }
}
