/*
 * Callback that receives the new integer level when the level of detail changes.
 */
namespace Gameplay.LevelOfDetail
{
    public interface ILodUser
    {
        void OnLodChanged(int lodLevel);
    }
}
