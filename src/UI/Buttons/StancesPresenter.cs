/*
 * Keeps a set of stance switchers in step with the stances of one selected group, and writes
 * switcher changes back to that group. SetGroup stores the group, listens for its stances being
 * loaded and pushes the current stances out at once; RemoveGroup drops that listener. Switcher
 * change events arrive through handlers hooked in Awake and released in OnDestroy. Those handlers
 * read the stored group, so a group must be set before a switcher changes.
 */
using System.Collections.Generic;
using Gameplay.Units;
using UnityEngine;

namespace UI.Buttons
{
    public class StancesPresenter : MonoBehaviour
    {
        [SerializeField] private StancesSwitcher[] switchers;

        private Group _currentGroup;

        private void Awake()
        {
            foreach (var switcher in switchers)
            {
                switcher.OnSwitcherChanged += HandleSwitcherChanged;
            }
        }

        private void OnDestroy()
        {
            foreach (var switcher in switchers)
            {
                switcher.OnSwitcherChanged -= HandleSwitcherChanged;
            }
        }

        public void SetGroup(Group group)
        {
            _currentGroup = group;
            _currentGroup.StancesHandler.OnStancesLoaded += HandleStancesLoaded;

            Setup(_currentGroup.StancesHandler.Stances);
        }
        
        public void RemoveGroup(Group squad)
        {
            if (_currentGroup != null)
            {
                _currentGroup.StancesHandler.OnStancesLoaded -=
                    HandleStancesLoaded;
            }
            
            _currentGroup = null;
        }

        private void HandleStancesLoaded()
        {
            Setup(_currentGroup.StancesHandler.Stances);
        }

        /// <summary>
        /// Every stance is offered to every switcher along with its active flag, so each switcher
        /// is handed all stances in turn.
        /// </summary>
        private void Setup(Dictionary<GroupStanceId, GroupStance> stances)
        {
            foreach (var stanceId in stances.Keys)
            {
                foreach (var switcher in switchers)
                {
                    switcher.Setup(stanceId, stances[stanceId].IsActive);
                }
            }
        }
        private void HandleSwitcherChanged(StancesSwitcher switcher)
        {
            // Each switcher controls two stances: the pressed stance receives the first state and
            // the unpressed stance receives the second.
            _currentGroup.StancesHandler.SetStateToStance(switcher.StanceOnPressed, switcher.GetFistStanceState());
            _currentGroup.StancesHandler.SetStateToStance(switcher.StanceOnUnpressed,switcher.GetSecondStanceState());
        }
    }
}
