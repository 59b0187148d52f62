/// <summary>
/// Kinds of object that can be placed, such as buildings, towers and walls.
/// </summary>
public enum PlaceableObjectType
{
    Building,
    AdoptBuilding,
    Tower,
    Wall,
    Gate,
    Farm,
    Decoration,
}
