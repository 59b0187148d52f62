// An extra argument for injection: its type (a value's own type where it has one) and value, matched to a parameter or member by type.
using System;
using System.Collections.Generic;

namespace Zenject
{
    internal class TypeValuePair
    {
        public readonly Type Type;
        public readonly object Value;

        public TypeValuePair(Type type, object value)
        {
            Type = type;
            Value = value;
        }

        public static List<TypeValuePair> FromValues(IEnumerable<object> values)
        {
            var list = new List<TypeValuePair>();
            if (values != null)
            {
                foreach (var value in values)
                {
                    // Null values are dropped here. Zenject refuses them, because no type can be
                    // taken from null.
                    if (value != null)
                    {
                        list.Add(new TypeValuePair(value.GetType(), value));
                    }
                }
            }
            return list;
        }

        public static List<TypeValuePair> FromTyped(Type[] types, object[] values)
        {
            var list = new List<TypeValuePair>();
            for (int i = 0; i < types.Length; i++)
            {
                list.Add(new TypeValuePair(values[i] == null ? types[i] : values[i].GetType(), values[i]));
            }
            return list;
        }

        public static bool TryPop(List<TypeValuePair> args, Type type, out object value)
        {
            if (args != null)
            {
                for (int i = 0; i < args.Count; i++)
                {
                    if (type.IsAssignableFrom(args[i].Type))
                    {
                        value = args[i].Value;
                        args.RemoveAt(i);
                        return true;
                    }
                }
            }
            value = null;
            return false;
        }
    }
}
