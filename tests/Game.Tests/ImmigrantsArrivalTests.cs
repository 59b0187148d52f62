/*
 * Calls the accepting outcome of the immigrants broadcast on the controller taken from the scene's
 * Zenject container. It then checks the one immigrant group: it has the controller's current id,
 * is in the Accepted state and has from one member up to its draft's max size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gameplay.Immigrants;
using Gameplay.Units;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class ImmigrantsArrivalTests
    {
        [Fact]
        public void ImmigrantsInvitedByBroadcastArriveAccepted() => Play.Run(ImmigrantsArrive);

        private static IEnumerable<Func<bool>> ImmigrantsArrive()
        {
            yield return Play.Started;
            var immigrants = Object.FindObjectOfType<SceneContext>().Container.Resolve<ImmigrantsController>();
            // The broadcast dialogue's answer that takes them in.
            immigrants.SpawnImmigrantsAccepted();
            // There is no wait after the call, so the group must exist as soon as the call
            // returns.
            Group group = Object.FindObjectsOfType<Group>().Single(g => g.Fraction == Fraction.Immigrants);
            Assert.True(group.HasId(immigrants.CurrentImmigrantsId));
            Assert.Equal(ImmigrantsState.Accepted, group.ImmigrantsState);
            Assert.InRange(group.Characters.Count, 1, group.Draft.MaxSize);
        }
    }
}
