/*
 * Value-type payload holding a building and two flags, whether it is the biggest adapted and
 * whether it could be partially adapted.
 */
using Gameplay.Buildings;

public struct CancelAdaptationSignal
{
    public readonly Building Building;
    public bool IsBiggestAdapted;
    public bool CouldBePartiallyAdapted;
    
    public CancelAdaptationSignal(Building building, bool isBiggestAdapted, bool couldBePartiallyAdapted)
    {
        Building = building;
        IsBiggestAdapted = isBiggestAdapted;
        CouldBePartiallyAdapted = couldBePartiallyAdapted;
    }
}
