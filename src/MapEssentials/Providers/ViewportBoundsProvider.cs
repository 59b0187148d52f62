/*
 * Builds world-space bounds from the camera viewport corners (0,0) and (1,1), widened to the left
 * by half the viewport's world width. With bottom-left x=0 and top-right x=100, the left edge
 * moves to -50. That gives size x 150 and centre x 25. Y and Z extents come straight from the
 * corner difference. The result is returned as an already-completed ValueTask.
 */
using System.Threading.Tasks;
using TileMapSystemCamera;
using UnityEngine;
using MapOperator.Runtime.Providers;
using MapOperator.Runtime.Utils.Extensions;

namespace MapEssentials.Providers
{
    public class ViewportBoundsProvider : IValueProvider<Bounds>
    {
        private readonly TmsCamera _tmsCamera;

        public ViewportBoundsProvider(TmsCamera tmsCamera)
        {
            _tmsCamera = tmsCamera;
        }

        public ValueTask<Bounds> GetResultAsync()
        {
            var topRightPosition = _tmsCamera.ViewportToWorldPosition(new Vector3(1, 1));
            var bottomLeftPosition = _tmsCamera.ViewportToWorldPosition(new Vector3(0, 0));
            var distance = (topRightPosition - bottomLeftPosition).x;
            var bounds = new Bounds()
            {
                center = (bottomLeftPosition.SetX(bottomLeftPosition.x - distance / 2) + topRightPosition) / 2,
                size = topRightPosition - bottomLeftPosition.SetX(bottomLeftPosition.x - distance / 2)
            };

            return new ValueTask<Bounds>(bounds);
        }
    }
}
