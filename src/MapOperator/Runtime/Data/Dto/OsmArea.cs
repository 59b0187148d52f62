namespace MapOperator.Runtime.Data.Dto
{
    /// <summary>
    /// A closed way: land use, water, parks and the like.
    /// </summary>
    public class OsmArea : OsmWay
    {
    }
}
