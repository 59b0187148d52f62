/*
 * Registers a minimum playable version resource, checks which save version strings
 * VersionValidator accepts against it, and unregisters it afterwards.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The shared "Engine" collection keeps xUnit from running this test in parallel with the other
    /// tests in that collection.
    /// </summary>
    [Collection("Engine")]
    public class VersionValidatorTests
    {
        [Fact]
        public void SavesFromOlderOrDevelopmentBuildsAreRejected()
        {
            var minimum = new TextAsset("10200");
            Resources.Register("MinPlayableVersion", minimum);
            try
            {
                Assert.True(VersionValidator.Validate("1.2.15 345"));
                Assert.False(VersionValidator.Validate("1.1.9 12"));
                Assert.False(VersionValidator.Validate(VersionHelper.DevVersion));
                Assert.False(VersionValidator.Validate(""));
                Assert.False(VersionValidator.Validate("1.2.3.4.5.6"));
            }
            finally
            {
                // Clearing the registration and destroying the asset in finally keeps the minimum
                // from reaching later tests even when an assert fails.
                Resources.Register("MinPlayableVersion", null);
                Object.DestroyImmediate(minimum);
            }
        }
    }
}
