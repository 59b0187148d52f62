// Stand-in for Rewired's ModifierKey and ModifierKeyFlags: keyboard modifier keys, one at a time or as a set.
using System;

namespace Rewired
{
    public enum ModifierKey
    {
        None,
        Control,
        Alt,
        Shift,
        Command
    }

    [Flags]
    public enum ModifierKeyFlags
    {
        None = 0,
        Control = 1,
        Alt = 2,
        Shift = 4,
        Command = 8
    }
}
