/*
 * Flags for the builds a command is available in.
 */
using System;

namespace Commands
{
    [Flags]
    public enum CommandAvailability : short
    {
        Development = 1 << 0,
        Full = 1 << 1,
        Demo = 1 << 2,
        Prologue = 1 << 3,
        Alpha = 1 << 4,
        /// <summary>
        /// Value 30; Development is not included.
        /// </summary>
        All = Full | Demo | Prologue | Alpha
    }
}
