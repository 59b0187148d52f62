/*
 * Keeps a list of objects and runs text calls on them: the name before the first parenthesis picks
 * public instance methods, and the comma-separated text inside becomes the arguments. Libraries
 * are searched in the order added, and the first method whose parameters accept the arguments is
 * invoked and its return value passed back; when none matches, a warning is logged and null
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace DialogueSystem.Runtime.Core
{
    /// <summary>
    /// The objects whose public methods dialogue lines call by name, such as "SetGraphic(radio)".
    /// Arguments are separated by commas and converted to the parameter types.
    /// </summary>
    public class FunctionLibraries
    {
        private readonly List<object> _libraries = new List<object>();

        public void Add(object library)
        {
            // Null and objects already held are ignored, so registering a library twice does not
            // change the search order.
            if (library != null && !_libraries.Contains(library))
            {
                _libraries.Add(library);
            }
        }

        public object Call(string call)
        {
            if (string.IsNullOrWhiteSpace(call))
            {
                return null;
            }

            call = call.Trim();
            int open = call.IndexOf('(');
            string name = open < 0 ? call : call.Substring(0, open).Trim();
            // For "SetGraphic( radio , 2 )" the name is SetGraphic and the arguments are radio and
            // 2; a call without parentheses, such as "Reset", has no arguments.
            string[] args = ParseArguments(open < 0 ? string.Empty : call.Substring(open + 1).TrimEnd(')', ' '));

            foreach (object library in _libraries)
            {
                foreach (MethodInfo method in library.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (method.Name == name && !method.ContainsGenericParameters
                        && TryConvert(method.GetParameters(), args, out object[] values))
                    {
                        return method.Invoke(library, values);
                    }
                }
            }

            Debug.LogWarning("Dialogue function not found: " + call);
            return null;
        }

        private static string[] ParseArguments(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return Array.Empty<string>();
            }

            string[] args = text.Split(',');
            for (int i = 0; i < args.Length; i++)
            {
                // Surrounding double quotes are removed, so "radio" and radio give the same
                // argument.
                args[i] = args[i].Trim().Trim('"');
            }

            return args;
        }

        private static bool TryConvert(ParameterInfo[] parameters, string[] args, out object[] values)
        {
            values = new object[parameters.Length];
            // More arguments than parameters rule the method out; missing trailing arguments must
            // have defaults, which are used instead.
            if (args.Length > parameters.Length)
            {
                return false;
            }

            for (int i = 0; i < parameters.Length; i++)
            {
                if (i >= args.Length)
                {
                    if (!parameters[i].HasDefaultValue)
                    {
                        return false;
                    }

                    values[i] = parameters[i].DefaultValue;
                    continue;
                }

                try
                {
                    Type type = parameters[i].ParameterType;
                    // Enums parse by name ignoring case; other types use the invariant culture, so
                    // 1.5 reads the same in any locale. A failed conversion rejects only this
                    // method, and the search goes on.
                    values[i] = type.IsEnum
                        ? Enum.Parse(type, args[i], true)
                        : Convert.ChangeType(args[i], type, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
