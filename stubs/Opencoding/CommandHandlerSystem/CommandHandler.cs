// Stand-in for Opencoding's CommandHandler: one registered console command, which converts typed arguments and calls its method.
using System;
using System.Globalization;
using System.Reflection;

namespace Opencoding.CommandHandlerSystem
{
    public class CommandHandler
    {
        public string CommandName { get; }
        public string Description { get; }
        public MethodInfo Method { get; }
        public object Target { get; }
        public bool Hidden { get; }

        public CommandHandler(string commandName, string description, MethodInfo method, object target, bool hidden)
        {
            CommandName = commandName;
            Description = description;
            Method = method;
            Target = target;
            Hidden = hidden;
        }

        /// <summary>
        /// Converts the arguments to the method's parameter types, fills left-out ones from their
        /// defaults and calls the method. Throws ArgumentException when the arguments do not fit and
        /// TargetInvocationException when the method itself throws.
        /// </summary>
        public object Invoke(string[] arguments)
        {
            ParameterInfo[] parameters = Method.GetParameters();
            if (arguments.Length > parameters.Length)
            {
                throw new ArgumentException($"{CommandName} takes at most {parameters.Length} argument(s), got {arguments.Length}");
            }

            object[] values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                if (i < arguments.Length)
                {
                    values[i] = ConvertArgument(arguments[i], type, parameters[i].Name);
                }
                else if (parameters[i].HasDefaultValue)
                {
                    object value = parameters[i].DefaultValue;
                    values[i] = value != null && type.IsEnum && value.GetType() != type ? Enum.ToObject(type, value) : value;
                }
                else
                {
                    throw new ArgumentException($"{CommandName}: missing argument '{parameters[i].Name}' ({type.Name})");
                }
            }

            return Method.Invoke(Target, values);
        }

        private static object ConvertArgument(string text, Type type, string name)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (target == typeof(string))
                {
                    return text;
                }

                if (target.IsEnum)
                {
                    return Enum.Parse(target, text, true);
                }

                if (target == typeof(bool) && (text == "1" || text == "0"))
                {
                    return text == "1";
                }

                return System.Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArgumentException || e is OverflowException)
            {
                throw new ArgumentException($"Cannot read '{text}' as {target.Name} for '{name}'", e);
            }
        }
    }
}
