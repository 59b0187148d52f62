/*
 * Saves an object's position, rotation and scale as three vectors. On load, Json.NET builds it
 * through the single constructor, matching its parameter names to the property names.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Serialization.Data.MapObjects
{
    public class SerializedMapObject
    {
        [JsonProperty]
        public Vector3 Position { get; private set; }

        [JsonProperty]
        public Vector3 Rotation { get; private set; }

        [JsonProperty]
        public Vector3 Scale { get; private set; }

        public SerializedMapObject(Vector3 position, Vector3 rotation, Vector3 scale)
        {
            Position = position;
            Rotation = rotation;
            Scale = scale;
        }
    }
}
