/*
 * Collection for searches, tagged with its search type and the runtime type of the objects it
 * holds.
 */
using System;
using System.Collections.Generic;

namespace Gameplay.ObjectsSearching
{
    public interface IObjectsContainer
    {
        SearchType SearchType { get; }
        Type ContainerObjectType { get; }
        IReadOnlyList<ISearchableObject> Objects { get; }
    }
}
