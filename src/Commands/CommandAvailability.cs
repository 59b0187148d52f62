/*
 * Bit flags saying in which build releases a console command is offered.
 */
namespace Commands
{
    using System;
    using Attributes;
    using JetBrains.Annotations;
    using Opencoding.CommandHandlerSystem;
    using UnityEngine;

    [Flags]
    public enum CommandAvailability
    {
        Full = 1 >> 1,
        Alpha = 1 << 1,
        All = ~0
    }
}
