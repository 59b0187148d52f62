/*
 * Object a search can find by its position, its type string or an id check.
 */
using UnityEngine;

namespace Gameplay.ObjectsSearching
{
    public interface ISearchableObject
    {
        Vector3 Position { get; }
        bool HasId( string id );
        string Type { get; }
    }
}
