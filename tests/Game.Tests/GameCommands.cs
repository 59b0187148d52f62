using System;
using System.Collections.Generic;
using System.Reflection;
using Commands;

namespace Game.Tests
{
    /// <summary>The game's console commands, as a typed line reaches them once cheats are on.</summary>
    public static class GameCommands
    {
        public static GameConsoleCommandHandler Handler()
        {
            var registered = (Dictionary<Type, object>)typeof(CommandsRegistrar)
                .GetField("TypeToObject", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            return (GameConsoleCommandHandler)registered[typeof(GameConsoleCommandHandler)];
        }
    }
}
