using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime;
using JutsuGamesConfig.Runtime;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Reads the game's data into an asset as the editor saved it: the fields Unity serializes, and a reference
    /// written as the name of a game class, which gets the placeholder of that class (a GameObject field gets
    /// the object carrying it), e.g. "prefab": "AdaptBuildingPanelTooltip", or as type and name where a type has several
    /// assets, e.g. "GroupDraft/player" or a behaviour tree, "ExternalBehavior/HostileBehavior"; a field of an abstract type
    /// names the class it holds with "$type", as Odin saved it, and a tree's shared variable is written as its name.
    /// </summary>
    public static class DataReader
    {
        private static readonly Type[] GameTypes = typeof(Config).Assembly.GetTypes();

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new JsonUtility.FieldsResolver(),
            Converters = { new NamedReference(), new ReferenceKeys(), new SharedVariableName() },
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            TypeNameHandling = TypeNameHandling.Auto,
        };

        public static void Populate(string json, object target)
        {
            JsonConvert.PopulateObject(json, target, Settings);
        }

        private sealed class NamedReference : JsonConverter
        {
            public override bool CanWrite => false;

            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null)
                {
                    return null;
                }
                if (reader.TokenType == JsonToken.String)
                {
                    // "GameObject" names a blank prefab; "GroupDraft/player" one of several assets of a type, by its name; of
                    // two classes of one name, the one the field holds, which may be from outside the game (an ExternalBehavior),
                    // or the one its full name names.
                    string[] name = ((string)reader.Value).Split('/');
                    Type type = name[0] == nameof(GameObject) ? typeof(GameObject)
                        : GameTypes.Append(objectType).Where(t => t.Name == name[0] || t.FullName == name[0]).OrderBy(t => objectType.IsAssignableFrom(t) ? 0 : 1).First();
                    object made = name.Length > 1 ? new Placeholders().Make(type, name[1]) : new Placeholders().Make(type);
                    return objectType == typeof(GameObject) ? made as GameObject ?? ((Component)made).gameObject : made;
                }
                object target = existingValue ?? Activator.CreateInstance(objectType, true);
                serializer.Populate(reader, target);
                return target;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>A dictionary keyed by assets, each key written as a reference: "ConstructionCosts": { "ResourceData/res_wood": 5 }.</summary>
        private sealed class ReferenceKeys : JsonConverter
        {
            public override bool CanWrite => false;

            public override bool CanConvert(Type objectType) => objectType.IsGenericType
                && objectType.GetGenericTypeDefinition() == typeof(Dictionary<,>) && typeof(Object).IsAssignableFrom(objectType.GetGenericArguments()[0]);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var dictionary = (IDictionary)Activator.CreateInstance(objectType);
                Type[] types = objectType.GetGenericArguments();
                foreach (JProperty entry in JObject.Load(reader).Properties())
                {
                    dictionary[serializer.Deserialize(new JValue(entry.Name).CreateReader(), types[0])] = entry.Value.ToObject(types[1], serializer);
                }
                return dictionary;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>A tree's shared variable, written as the name of the behaviour's variable it is bound to: "GroupBehaviour": "Group".</summary>
        private sealed class SharedVariableName : JsonConverter
        {
            public override bool CanWrite => false;

            public override bool CanConvert(Type objectType) => typeof(SharedVariable).IsAssignableFrom(objectType);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var variable = (SharedVariable)Activator.CreateInstance(objectType);
                variable.Name = (string)reader.Value;
                return variable;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}
