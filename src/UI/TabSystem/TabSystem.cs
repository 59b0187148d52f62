/*
 * Initialises its tabs in Start. When hideInactivePanels is set, clicking one tab closes and
 * unselects all the others, while the clicked tab sets its own panel state.
 */
using UnityEngine;
using UnityEngine.Events;

namespace UI.TabSystem
{
    public class TabSystem : MonoBehaviour
    {
        [SerializeField] private bool hideInactivePanels = false;
        [SerializeField] private TabElements[] interactableTabs;

        private void Start()
        {
            foreach (TabElements tab in interactableTabs)
            {
                tab.Init(tabSystem: this);
            }
        }

        public void CheckIfHideInactivePanels(TabElements tab)
        {
            if (hideInactivePanels)
            {
                foreach (TabElements concreteTab in interactableTabs)
                {
                    // Compared by reference, so only the tab that was clicked is skipped.
                    if (concreteTab != tab)
                    {
                        concreteTab.ChangePanelState(false);
                    }
                }
            }
        }
    }
}
