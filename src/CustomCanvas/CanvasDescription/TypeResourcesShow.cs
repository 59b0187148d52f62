/*
 * Selects how resources are presented: production, cost, current amount, estimates, or per cubic
 * meter or yard.
 */
namespace CustomCanvas.CanvasDescription
{
    public enum TypeResourcesShow
    {
        None,
        
        Production,
        Cost,
        CurentResorces,
        CostPerCubeMeter,
        ProductionPerCubeMeter,
        EstimatedQuantity,
        CostPerCubeYard,
        ProductionPerCubeYard
    }
}
