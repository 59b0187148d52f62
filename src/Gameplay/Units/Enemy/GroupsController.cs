/*
 * Keeps the list of non-player groups. Groups join the list through GroupCreateSignal and leave it
 * when they raise OnEmpty. Per-frame updates and time-speed changes are passed on to every listed
 * group. Each new group gets randomized textures, and hordes add their character count to a
 * running total. A click on a group can open a group info panel that loops over this list, and
 * saving and loading go through a serialized snapshot and the injected group builder.
 */
using System;
using System.Collections.Generic;
using Controllers;
using Controllers.Time;
using GameInput;
using Gameplay.ObjectsSearching;
using Gameplay.Signals;
using Gameplay.Units.Characters;
using Gameplay.Units.Interfaces;
using Gameplay.Units.Player;
using UI.InfoPanels;
using UnityEngine;
using Utilities.Extensions;
using Zenject;
using Serialization;
using Serialization.Data.Characters;

namespace Gameplay.Units.Enemy
{
    /// <summary>
    /// Owns all groups but the player's squads, forwards updates to them and handles their saving
    /// and click cycling.
    /// </summary>
    public class GroupsController : SerializableType, IUpdatable, IHasLoopingList, IObjectsContainer
    {
        private readonly List<Group> _groups = new List<Group>();
        private readonly TextureRandomizerController _textureRandomizerController;
        private readonly SignalBus _signalBus;
        
        [Inject] private readonly GroupBuilder _groupBuilder;
        [Inject] private readonly GroupsConfig _groupsConfig;

        public event Action<Group> GroupAdded;
        /// <summary>
        /// Grows by a horde's character count at the moment the horde is added, and removing groups
        /// never lowers it.
        /// </summary>
        public int SpawnedInfectedCount { get; private set; }
        public IReadOnlyList<Group> Groups => _groups;
        public SearchType SearchType => SearchType.Group;
        public Type ContainerObjectType => typeof(Group);
        public IReadOnlyList<ISearchableObject> Objects => _groups;
        
        [Inject]
        public GroupsController(
            TimeChangerController timeChangerController, 
            TextureRandomizerController textureRandomizerController,
            SignalBus signalBus)
        {
            timeChangerController.OnTimeSpeedChange += OnTimeSpeedChange;
            _signalBus = signalBus;
            _textureRandomizerController = textureRandomizerController;
            
            // Groups register through the signal; the player's squads are the squads controller's.
            _signalBus.Subscribe<GroupCreateSignal>(TryAddGroup);
        }

        private void TryAddGroup(GroupCreateSignal signal)
        {
            Group group = signal.Group;
            if (group.Fraction == Fraction.Player) { return; }
            AddGroup(group);
        }

        /// <summary>
        /// Walks forward from the clicked group's position, wraps to the start and returns the
        /// first visible group: with groups A, B, C and B clicked, it checks C, then A. The current
        /// group itself is never returned, so null means that no other group is visible or that the
        /// clickable isn't under a listed group.
        /// </summary>
        public IClickable GetNextElement(IClickable currentElement)
        {
            if (currentElement is ClickableMonoBehaviour clickable)
            {
                int index = _groups.IndexOf(clickable.GetComponentInParent<Group>());

                if (index < 0) { return null; }

                for (int i = index + 1; i < _groups.Count; i++) 
                { 
                    if (_groups[i].IsVisible()) { return _groups[i].Clickable; } 
                }

                for (int i = 0; i < index; i++) 
                { 
                    if (_groups[i].IsVisible()) { return _groups[i].Clickable; } 
                }
            }

            return null;
        }
        
        /// <summary>
        /// Mirrors GetNextElement in reverse: with A, B, C and B clicked, it checks A, then wraps
        /// around to C.
        /// </summary>
        public IClickable GetPreviousElement(IClickable currentElement)
        {
            if (currentElement is ClickableMonoBehaviour clickable)
            {
                int index = _groups.IndexOf(clickable.GetComponentInParent<Group>());

                if (index < 0) { return null; }
                
                for (int i = index - 1; i >= 0; i--)
                {
                    if (_groups[i].IsVisible())
                    {
                        return _groups[i].Clickable;
                    }
                }

                for (int i = _groups.Count - 1; i > index; i--) 
                { 
                    if (_groups[i].IsVisible()) { return _groups[i].Clickable; } 
                }
            }

            return null;
        }

        /// <summary>
        /// Iterating from the end keeps the loop correct if a group's call removes that group from
        /// the list through OnEmpty.
        /// </summary>
        public void CustomUpdate()
        {
            for (int i = _groups.Count - 1; i >= 0; i--) { _groups[i].CustomUpdate(); }
        }
        
        private void OnTimeSpeedChange()
        {
            for (int i = _groups.Count - 1; i >= 0; i--) { _groups[i].OnTimeSpeedChanged(); }
        }

        /// <summary>
        /// Only infected groups are killed, and the backward loop copes with groups leaving the
        /// list as they empty.
        /// </summary>
        public void KillAllHordes()
        {
            for (int i = _groups.Count - 1; i >= 0; i--)
            {
                if (_groups[i].Fraction == Fraction.Infected)
                {
                    _groups[i].KillAllCharacters();
                }
            }
        }
        
        /// <summary>
        /// Subscribes to the group's click and OnEmpty events, and RemoveGroup is what takes the
        /// group back out of the list.
        /// </summary>
        private void AddGroup(Group group)
        {
            _groups.Add(group);
            GroupAdded?.Invoke(group);
            
            if (group.Fraction == Fraction.Infected)
            {
                SpawnedInfectedCount += group.Characters.Count;
                _textureRandomizerController.RandomizeTexturesForHorde(group);
            }
            else
            {
                _textureRandomizerController.RandomizeTexturesForGroup(group);
            }
            
            group.GroupMouseEventsHandler.OnClicked += OnGroupClicked;
            group.OnEmpty += RemoveGroup;
        }

        private void OnGroupClicked(Group group, GameInput.Interfaces.ICursor cursor, bool primaryClick)
        {
            TryShowPanel(group, cursor, primaryClick);
        }

        private void TryShowPanel(Group group, GameInput.Interfaces.ICursor cursor, bool primaryClick)
        {
            bool shouldShowPanel = false;
            
            if (group.IsNull() || group.IsEmpty())
            {
                return;
            }

            // With the default cursor, only a non-primary click opens the panel. With the squad
            // cursor, a non-primary click opens it, and so does a primary click while no squads
            // are selected. Any other cursor opens nothing.
            switch (cursor)
            {
                case GameInput.DefaultGameCursor _:
                    shouldShowPanel = !primaryClick;
                    break;
                case Cursors.SquadCursor _:
                    if (!primaryClick || SquadsController.SelectedSquadsCount <= 0)
                    {
                        shouldShowPanel = true;
                    }
                    break;
            }
            
            if (shouldShowPanel)
            { 
                ShowGroupInfoPanel(group);
            }
        }

        private void ShowGroupInfoPanel(Group group)
        {
            // Clicking the group whose panel is already open closes that panel instead, so a
            // second click works as a toggle.
            if (InfoPanelController.Instance.CurrentDisplayedPanel is GroupInfoPanel groupInfoPanel
                && groupInfoPanel.GetCurrentGroup() == group)
            {
                InfoPanelController.Instance.CloseCurrentPanel(groupInfoPanel);
                return;
            }
            
            _signalBus.Fire<ClearAllSelectedObjectsSignal>();
            
            SpecificPanelInfo panel = InfoPanelController.Instance.ShowInfoPanelType(InfoPanelType.groups);
            // Passes this controller as the panel's looping list, with this group's clickable as
            // the starting element.
            panel.SetPanelLooping(this, group.Clickable);

            if (panel is GroupInfoPanel groupInfoPanel2 && groupInfoPanel2) 
            { 
                groupInfoPanel2.PreparePanel(group); 
            }
        }

        private void RemoveGroup(IGroup group)
        {
            // A group that isn't a Group instance casts to null, and removing null leaves the list
            // unchanged.
            _groups.Remove(group as Group);
        }

        public Group Get(string id)
        {
            // Linear search: the first group whose HasId accepts the id wins, and null is returned
            // if none does.
            for (int i = 0; i < _groups.Count; i++)
            {
                if (_groups[i].HasId(id))
                {
                    return _groups[i];
                }
            }
            return null;
        }

        public override void InitSerializedObjectInfo(OnSaveSignal saveSignal)
        {
            GroupsControllerSerialized groupsControllerSerialized = new GroupsControllerSerialized();
            groupsControllerSerialized.Serialize(this);
            saveSignal.SaveData.GroupsControllerSerialized = groupsControllerSerialized;
        }

        public override void Load()
        {
            // A record whose draft name matches no draft gets a null draft, which is passed to the
            // builder as is.
            foreach (GroupSerializedInfo groupSerializedInfo in SaveHandler.SaveData.GroupsControllerSerialized.GroupsInfos)
            {
                GroupDraft draft = _groupsConfig.GetDraftByName(groupSerializedInfo.GroupDraftName);
                _groupBuilder.LoadGroup(groupSerializedInfo, draft);
            }
        }
    }
}
