// Stand-in for Rewired's ControlMapper: the key-binding screen; with no input device it is never opened.
using System;
using UnityEngine;

namespace Rewired.UI.ControlMapper
{
    public class ControlMapper : MonoBehaviour
    {
        public event Action KeybindingsChangedEvent;

        public event Action onScreenOpened;

        public event Action onScreenClosed;

        public bool isOpen => false;

        public void Close(bool save)
        {
        }
    }
}
