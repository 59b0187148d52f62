/*
 * States of a structure, from empty and abandoned through construction, repair, deconstruction and
 * demolition; JSON stores the names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Gameplay.Rebuilding.StateMachine
{
[JsonConverter(typeof(StringEnumConverter))]
    public enum StructureStateType
    {
        /// <summary>
        /// None is the zero default and is separate from Empty.
        /// </summary>
        None,
        Empty,
        Abandoned,
        Constructing,
        Completed,
        Ruined,
        Repairing,
        Deconstructing,
        Placing,
        Demolishing,
        Rubble,
        ExtraAdapting,
        Deadaptation,
    }
}
