/*
 * Groups the billboards on one expedition tile into a single static stack at the tile's pivot,
 * raised to height 9. The stack is taken from the pool on the first Add. It is released only when
 * the caller passes deleteStack to Remove, after which the next Add spawns a new one.
 */
using Gameplay.Core.Icons;
using MapOperator.Runtime.Utils.Extensions;

namespace Expedition
{
    public class TileBillboardsHandler
    {
        private const float TileHeight = 9f;

        private readonly BillboardsPoolManager _billboardsPoolManager;
        private readonly ExpeditionTilerTile _tile;

        private BillboardsStack _billboardsStack;

        public TileBillboardsHandler(BillboardsPoolManager billboardsPoolManager, ExpeditionTilerTile tile)
        {
            _billboardsPoolManager = billboardsPoolManager;
            _tile = tile;
        }

        public void Add(Billboard billboard)
        {
            if (_billboardsStack == null)
            {
                _billboardsStack = _billboardsPoolManager.SpawnStack();
                _billboardsStack.Static = true;
                _billboardsStack.StaticPosition = _tile.Pivot.SetY(TileHeight);
            }

            billboard.SetStack(_billboardsStack, true);
        }

        public void Remove(Billboard billboard, bool deleteStack)
        {
            billboard.SetStack(null, true);

            if (deleteStack)
            {
                // Clears Static before letting go of the stack, since the handler holds no
                // reference to it afterwards.
                _billboardsStack.Static = false;
                _billboardsStack = null;
            }
        }
    }
}
