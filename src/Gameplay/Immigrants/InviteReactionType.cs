/*
 * Strength of an invite reaction, none, soft or hard, serialized to JSON by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Gameplay.Immigrants
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum InviteReactionType
    {
        None,
        Soft,
        Hard,
    }
}
