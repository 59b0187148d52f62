// Stand-in for Opencoding's CommandHandlers: the registry of console commands, which parses and runs typed command lines.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Opencoding.CommandHandlerSystem
{
    public static class CommandHandlers
    {
        private static readonly Dictionary<string, CommandHandler> Handlers =
            new Dictionary<string, CommandHandler>(StringComparer.OrdinalIgnoreCase);

        public static event Action<CommandHandler> CommandExecuted;

        public static void RegisterCommandHandler(Action method)
        {
            RegisterCommandHandler(method.Method, method.Target, null, null, false);
        }

        public static void RegisterCommandHandler(MethodInfo method, object instance, string commandName, string description, bool hidden)
        {
            string name = string.IsNullOrEmpty(commandName) ? method.Name : commandName;
            if (Handlers.ContainsKey(name))
            {
                Debug.LogWarning($"Command {name} is already registered; the new handler replaces it");
            }

            Handlers[name] = new CommandHandler(name, description, method, method.IsStatic ? null : instance, hidden);
        }

        /// <summary>
        /// Registers every method of the object (and every static method of its type) marked with
        /// CommandHandlerAttribute.
        /// </summary>
        public static void RegisterCommandHandlers(object obj)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
            foreach (MethodInfo method in obj.GetType().GetMethods(flags))
            {
                CommandHandlerAttribute attribute = method.GetCustomAttribute<CommandHandlerAttribute>(true);
                if (attribute != null)
                {
                    RegisterCommandHandler(method, obj, attribute.Name, attribute.Description, false);
                }
            }
        }

        public static void UnregisterCommandHandler(string commandName)
        {
            Handlers.Remove(commandName);
        }

        /// <summary>
        /// Removes every command whose method belongs to the given type or to an instance of it.
        /// </summary>
        public static void UnregisterCommandHandlers(Type type)
        {
            foreach (CommandHandler handler in Handlers.Values.ToList())
            {
                Type owner = handler.Target != null ? handler.Target.GetType() : handler.Method.DeclaringType;
                if (owner == type)
                {
                    Handlers.Remove(handler.CommandName);
                }
            }
        }

        /// <summary>
        /// Runs a typed command line: the command name, then its arguments separated by spaces
        /// (double quotes keep spaces inside one argument). Unknown commands, bad arguments and
        /// errors thrown by the command are logged, not thrown. Returns whether the command ran.
        /// </summary>
        public static bool ExecuteCommand(string commandLine)
        {
            List<string> tokens = Tokenize(commandLine ?? string.Empty);
            if (tokens.Count == 0)
            {
                return false;
            }

            if (!Handlers.TryGetValue(tokens[0], out CommandHandler handler))
            {
                Debug.LogError($"Unknown command: {tokens[0]}");
                return false;
            }

            object result;
            try
            {
                result = handler.Invoke(tokens.Skip(1).ToArray());
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError($"Command {handler.CommandName} failed: {e.InnerException}");
                return false;
            }
            catch (ArgumentException e)
            {
                Debug.LogError(e.Message);
                return false;
            }

            if (handler.Method.ReturnType != typeof(void))
            {
                Debug.Log($"{handler.CommandName}: {result}");
            }

            CommandExecuted?.Invoke(handler);
            return true;
        }

        private static List<string> Tokenize(string line)
        {
            List<string> tokens = new List<string>();
            StringBuilder current = new StringBuilder();
            bool quoted = false;
            bool hasToken = false;
            foreach (char c in line)
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    hasToken = true;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (hasToken)
                    {
                        tokens.Add(current.ToString());
                        current.Clear();
                        hasToken = false;
                    }
                }
                else
                {
                    current.Append(c);
                    hasToken = true;
                }
            }

            if (hasToken)
            {
                tokens.Add(current.ToString());
            }

            return tokens;
        }
    }
}
