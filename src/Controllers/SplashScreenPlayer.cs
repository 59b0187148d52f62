/*
 * Plays two logo videos in order and then raises Finished. The second video starts from the first
 * video's completion callback. The first logo can be turned off, and playback can start by itself
 * in Awake. Awake runs before any call to SetVideoController, so with runOnAwake set, the
 * controller has to be assigned in the Inspector.
 */
using System;
using UnityEngine;

namespace Controllers
{
    public class SplashScreenPlayer : MonoBehaviour
    {
        [SerializeField] private bool runOnAwake = true;

        [SerializeField] private bool playLandetecLogo = true;
        
        [SerializeField]
        private VideoController videoController;

        public event Action Finished;

        private void Awake()
        {
            if (runOnAwake)
            {
                PlaySplashScreens();
            }
        }

        public void SetVideoController(VideoController videoControllerComponent)
        {
            videoController = videoControllerComponent;
        }
        
        public void PlaySplashScreens()
        {
            PlayLandetecLogo();
        }

        private void PlayLandetecLogo()
        {
            if (playLandetecLogo)
            {
                // The second logo is passed as the completion callback, so it starts only after
                // this video ends.
                videoController.Play("Landetec_logo", PlayVelraVanLogo, null, false);
            }
            else
            {
                PlayVelraVanLogo();
            }
        }

        private void PlayVelraVanLogo()
        {
            videoController.Play("VelraVan_logo", () => Finished?.Invoke(), null, false);
        }
    }
}
