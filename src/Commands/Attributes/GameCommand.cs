using System;
using System.Reflection;
using JetBrains.Annotations;
using Opencoding.CommandHandlerSystem;
using UI.EscMenu;
using Utilities.Extensions;

namespace Commands.Attributes
{
    /// <summary>
    /// Attribute of command that can be used with console.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method), MeansImplicitUse]
    public class GameCommand : Attribute
    {
        /// <summary>
        /// Is this command available without unlocking options in main menu?
        /// </summary>
        public bool Unlocked;

        /// <summary>
        /// Whether this command should be available in current build release (alpha/beta/full)
        /// </summary>
        public CommandAvailability CommandAvailability;

        /// <summary>
        /// Tries to register a command in console if it is available.
        /// </summary>
        /// <returns>True if command was registered.</returns>
        public bool TryRegisterCommand<T>(MethodInfo method, T instance)
        {
            // Only All or any value containing Alpha gets registered. A value of Full alone,
            // including the default 0, is never registered. Unlocked is not read here.
            if (CommandAvailability == CommandAvailability.All)
            {
                CommandHandlers.RegisterCommandHandler(method, instance, null, null, false);
                return true;
            }
            if (CommandAvailability.HasFlag(CommandAvailability.Alpha))
            {
                CommandHandlers.RegisterCommandHandler(method, instance, null, null, false);
                return true;
            }
            return false;
        }
    }
}
