/*
 * Building scale classes from Small to Tall, plus NonInteractable.
 */
namespace MapEssentials.Temp
{
    public enum BuildingScaleType
    {
        Small,
        House,
        Mid,
        Hall,
        Tall,
        NonInteractable
    }
}
