/*
 * Writes a MoveOrder's serialized data as a one-element JSON array under the persistent data path,
 * loads it back and deserializes it. It then checks that the result is a MoveOrder with the same
 * target, off-road flag, priority flag and four action ids, and deletes the file in finally.
 */
using System.IO;
using Gameplay.Units.Orders;
using Serialization.Data.Orders;
using UnityEngine;
using Xunit;
using GameJson = Utilities.JsonSerializer;

namespace Game.Tests
{
    [Collection("Engine")]
    public class OrderSaveTests
    {
        [Fact]
        public void SavedMoveOrderLoadsBackAsAMoveOrderWithItsActionIds()
        {
            string path = Path.Combine(Application.persistentDataPath, "order");
            var order = new MoveOrder(new Vector3(4f, 0f, -2f), false)
            {
                PriorityOverTargetSelector = true,
                CompleteActionId = "arrived",
                FailedActionId = "lost",
                ObsoleteActionId = "gone",
                CanceledActionId = "called off",
            };
            try
            {
                GameJson.SaveJson(path, new[] { order.GetSerializedData() });

                OrderSerializedData saved = GameJson.LoadJson<OrderSerializedData[]>(path)[0];
                var loaded = Assert.IsType<MoveOrder>(saved.DeserializeOrder());

                Assert.Equal(order.Target, loaded.Target);
                Assert.False(loaded.DriveOffroad);
                Assert.True(loaded.PriorityOverTargetSelector);
                Assert.Equal(
                    ("arrived", "lost", "gone", "called off"),
                    (loaded.CompleteActionId, loaded.FailedActionId, loaded.ObsoleteActionId, loaded.CanceledActionId));
            }
            finally
            {
                // The written file's name carries DefaultExtension, so the bare path would not
                // match it.
                File.Delete(path + GameJson.DefaultExtension);
            }
        }
    }
}
