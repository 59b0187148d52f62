/*
 * An area that MapData files in its buildings list, not its areas.
 */
namespace MapOperator.Runtime.Data.Dto
{
    public class OsmBuilding : OsmArea
    {
    }
}
