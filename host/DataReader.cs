using System;
using System.IO;
using System.Linq;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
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
    /// the object carrying it), e.g. "prefab": "AdaptBuildingPanelTooltip". A name no game class has names an asset
    /// with a data file of its own, e.g. a behaviour tree: "ExternalBehavior/HostileBehavior" is read from that file.
    /// A tree's task names its class under "Task" beside its fields, and a shared variable is written as its name, e.g.
    /// { "Task": "HasOrder", "GroupBehavior": "Group" }.
    /// </summary>
    public static class DataReader
    {
        private static readonly Type[] GameTypes = typeof(Config).Assembly.GetTypes();

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new JsonUtility.FieldsResolver(),
            Converters = { new NamedReference(), new TreePart() },
            ObjectCreationHandling = ObjectCreationHandling.Replace,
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
                    // "GameObject" names a blank prefab.
                    string name = (string)reader.Value;
                    Type type = name == nameof(GameObject) ? typeof(GameObject) : GameTypes.FirstOrDefault(t => t.Name == name);
                    object made = type != null ? new Placeholders().Make(type) : Named(name, objectType);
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

            private static Object Named(string name, Type type)
            {
                var asset = (Object)Activator.CreateInstance(type, true);
                asset.name = Path.GetFileName(name);
                Populate(File.ReadAllText(Path.Combine(Application.dataPath, name + ".json")), asset);
                return asset;
            }
        }

        private sealed class TreePart : JsonConverter
        {
            public override bool CanWrite => false;

            public override bool CanConvert(Type objectType) =>
                typeof(Task).IsAssignableFrom(objectType) || typeof(SharedVariable).IsAssignableFrom(objectType);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.String)
                {
                    var variable = (SharedVariable)Activator.CreateInstance(objectType);
                    variable.Name = (string)reader.Value;
                    return variable;
                }
                JObject fields = JObject.Load(reader);
                string name = (string)fields["Task"];
                fields.Remove("Task");
                object task = Activator.CreateInstance(GameTypes.Concat(typeof(Task).Assembly.GetTypes())
                    .First(t => t.Name == name && objectType.IsAssignableFrom(t)));
                serializer.Populate(fields.CreateReader(), task);
                return task;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}
