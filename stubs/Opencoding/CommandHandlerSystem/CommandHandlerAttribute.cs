// Stand-in for Opencoding's CommandHandler attribute: marks a method that RegisterCommandHandlers turns into a console command.
using System;

namespace Opencoding.CommandHandlerSystem
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandHandlerAttribute : Attribute
    {
        public string Name;
        public string Description;
    }
}
