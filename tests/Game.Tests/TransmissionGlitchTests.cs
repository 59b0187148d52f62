/*
 * Checks that setting a transmission's art starts the glitch video on the transmission canvas and
 * leaves its raw image enabled; the GlitchEffect is reached through two private fields read by
 * name.
 */
using System;
using System.Collections.Generic;
using TransmissionSystem;
using TransmissionSystem.UI;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class TransmissionGlitchTests
    {
        [Fact]
        public void TransmissionArtPlaysItsGlitch() => Play.Run(StartTransmission);

        private static IEnumerable<Func<bool>> StartTransmission()
        {
            yield return Play.Started;
            var glitch = (GlitchEffect)Play.Get(Play.Get(Object.FindObjectOfType<TransmissionCanvas>(), "transmissionGlitchAnimation"), "glitchEffect");
            bool played = false;
            // The handler is attached before SetGraphic so that the start cannot be missed.
            glitch.GetComponent<VideoPlayer>().started += source => played = true;
            // A transmission's dialogue sets its art through the manager.
            Object.FindObjectOfType<TransmissionManager>().SetGraphic("radio");
            // The scenario waits until the VideoPlayer reports that it started.
            yield return () => played;
            Assert.True(glitch.GetComponent<RawImage>().enabled);
        }
    }
}
