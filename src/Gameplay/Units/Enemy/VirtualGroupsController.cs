/*
 * Keeps the list of virtual groups and handles their save and load. Create builds a group with a
 * fresh id and the requested number of characters; Load rebuilds groups from saved data with their
 * saved ids, position, characters and helping ids. Both register the group through Add, which also
 * subscribes to its OnEmpty event so an emptied group is removed from the list.
 */
using System.Collections.Generic;
using Controllers.CharacterLogic;
using Gameplay.Units.Interfaces;
using Gameplay.Units.Virtual;
using JetBrains.Annotations;
using MapOperator.Runtime.Utils.Extensions;
using Serialization;
using Serialization.Data;
using Zenject;

namespace Gameplay.Units.Enemy
{
    [UsedImplicitly]
    public class VirtualGroupsController : SerializableType
    {
        private readonly List<VirtualGroup> _groups = new List<VirtualGroup>();

        [Inject]
        private VirtualGroup.Factory _factory;

        [Inject]
        private VirtualCharacter.Factory _charactersFactory;

        [Inject]
        private GroupsConfig _groupsConfig;

        [Inject]
        private IdProvider _idProvider;

        public IReadOnlyList<VirtualGroup> Groups => _groups;

        /// <summary>
        /// A size of 0 still registers a group, just with no characters.
        /// </summary>
        public VirtualGroup Create(GroupDraft draft, int size)
        {
            var virtualGroup = _factory.Create(_idProvider.GetNextId(), draft);
            
            for (int i = 0; i < size; i++) 
                virtualGroup.Add(_charactersFactory.Create(virtualGroup, new CharacterInfo(), draft.CharacterDraft));
            
            Add(virtualGroup);
            
            return virtualGroup;
        }

        [CanBeNull]
        public VirtualGroup Get(string id)
        {
            for (var i = 0; i < _groups.Count; i++) 
                if (_groups[i].ID == id) 
                    return _groups[i];

            return null;
        }

        private void Add(VirtualGroup virtualGroup)
        {
            _groups.Add(virtualGroup);
            // This subscription is what removes the group once it becomes empty, via
            // GroupDestroyed.
            virtualGroup.OnEmpty += GroupDestroyed;
        }

        /// <summary>
        /// The cast holds because only VirtualGroup instances are subscribed in Add.
        /// </summary>
        private void GroupDestroyed(IGroup obj) => _groups.Remove((VirtualGroup) obj);

        public override void InitSerializedObjectInfo(OnSaveSignal saveSignal)
        {
            var obj = new VirtualGroupsSerialized();
            obj.Serialize(this);

            saveSignal.SaveData.VirtualGroupsSerialized = obj;
        }
        
        public override void Load()
        {
            foreach (var virtualGroup in SaveHandler.SaveData.VirtualGroupsSerialized.VirtualGroups)
            {
                var draft = _groupsConfig.GetDraftByName(virtualGroup.DraftName);
                
                // The saved id is reused instead of a new one from the id provider, so lookups by
                // id still match after loading.
                var vGroup = _factory.Create(virtualGroup.ID, draft);
                // The position is set before characters are added.
                vGroup.Movement.Teleport(virtualGroup.Position);
                
                for (var i = 0; i < virtualGroup.Characters.Length; i++)
                    vGroup.Add(_charactersFactory.Create(vGroup, virtualGroup.Characters[i], draft.CharacterDraft));

                if (!virtualGroup.HelpingIds.IsNullOrEmpty())
                    vGroup.HelpingIds.AddRange(virtualGroup.HelpingIds);

                Add(vGroup);
            }
        }
    }
}
