/*
 * On destruction, reports itself to the linked DropdownCloseHandler, which decides whether a close
 * event is raised.
 */
using UnityEngine;

namespace UI
{
    public class DropdownCloser : MonoBehaviour
    {
        [SerializeField] private DropdownCloseHandler dropdownCloseHandler;

        private void OnDestroy()
        {
            dropdownCloseHandler.HandleDropdownClosed(this);
        }
    }
}
