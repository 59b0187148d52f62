using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Generators;

namespace MapOperator.Runtime.Loaders
{
    /// <summary>
    /// Places the objects the game saved as map points with a prefab tag, debris excepted.
    /// </summary>
    public class OsmPointsObjectsLoader : OsmObjectsPlacementGenerator
    {
        protected override string Category => "SavedObjects";

        protected override bool Selects(OsmObject osmObject) => Has(osmObject, "prefab") && !Has(osmObject, "debris");
    }
}
