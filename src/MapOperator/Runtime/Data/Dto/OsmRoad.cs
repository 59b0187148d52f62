/*
 * A way that MapData files among roads rather than ways.
 */
namespace MapOperator.Runtime.Data.Dto
{
    public class OsmRoad : OsmWay
    {
    }
}
