using Gameplay.Units.Movements;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MovementTests
    {
        [Fact]
        public void PathDropsPassedPointsButKeepsItsDestinationAndLength()
        {
            var path = new PathHandler();
            path.SetPath(new[] { Vector3.zero, new Vector3(3f, 0f, 0f), new Vector3(3f, 0f, 4f), new Vector3(3f, 0f, 10f) });
            Assert.Equal(13f, path.PathLength, 3);

            path.MovePathCursorCloseTo(new Vector3(3.5f, 0f, 1f));
            Assert.Equal(new Vector3(3f, 0f, 0f), path.Path[0]);
            Assert.Equal(10f, path.PathLength, 3);

            path.RemovePointsCloseTo(new Vector3(3f, 0f, 3f), 5f);
            Assert.Equal(new Vector3(3f, 0f, 10f), path.Path[0]);
            Assert.Equal(0f, path.PathLength, 3);
            path.RemoveFirstPoint();
            Assert.True(path.HavePath);

            path.ClearPath();
            path.ReplaceOrAddLastPoint(Vector3.one);
            Assert.Equal(new[] { Vector3.one }, path.Path);
        }

        [Fact]
        public void LongFirstSegmentIsSplitIntoSteps()
        {
            var path = new PathHandler();
            path.SetPath(new[] { Vector3.zero, new Vector3(2.5f, 0f, 0f) });
            path.AddPoints(1f);

            Assert.Equal(new[] { Vector3.zero, new Vector3(1f, 0f, 0f), new Vector3(2f, 0f, 0f), new Vector3(2.5f, 0f, 0f) }, path.Path);
            Assert.Equal(2.5f, path.PathLength, 3);
        }
    }
}
