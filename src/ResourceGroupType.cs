/// <summary>
/// The five resource groups, from Base to Special.
/// </summary>
public enum ResourceGroupType
{
    Base,
    Food,
    Construction,
    Rare,
    Special
}
