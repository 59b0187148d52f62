/*
 * Facade materials, with none as the zero default and five materials numbered 1 to 5.
 */
namespace Gameplay.Buildings
{
    public enum FacadeType
    {
        none = 0,
        wood = 1,
        bricks = 2,
        plaster = 3,
        cementBlocks = 4,
        metal = 5,
    }
}
