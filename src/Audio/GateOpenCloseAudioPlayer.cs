/*
 * Plays a positioned FMOD one-shot when the gate's open or close animation starts, choosing the
 * event by the configured sound material. Handlers are subscribed in Awake and removed in
 * OnDestroy. Wood and Metal each have their own open and close events; Concrete reuses the wooden
 * ones, and any other material yields a null path. Nothing plays when the gate reference is
 * missing.
 */
using Gameplay.Rebuilding.Gates;
using UnityEngine;

namespace Audio
{
    public class GateOpenCloseAudioPlayer : MonoBehaviour
    {
        [SerializeField]
        private Gate gate;
        [SerializeField]
        private GateAnimationController gateAnimationController;
        
        [SerializeField]
        private SoundMaterialType  soundMaterialType;
        
        private const string MetalOpenPath = "Objects/OBJ_GateMetalOpen";
        private const string MetalClosePath = "Objects/OBJ_GateMetalClose";
        private const string WoodenOpenPath = "Objects/OBJ_GateWoodenOpen";
        private const string WoodenClosePath = "Objects/OBJ_GateWoodenClose";
        
        private void Awake()
        {
            gateAnimationController.OnOpenAnimationStarted += HandleOpenAnimationStarted;
            gateAnimationController.OnCloseAnimationStarted += HandleCloseAnimationStarted;
        }

        private void OnDestroy()
        {
            gateAnimationController.OnOpenAnimationStarted -= HandleOpenAnimationStarted;
            gateAnimationController.OnCloseAnimationStarted -= HandleCloseAnimationStarted;
        }

        private void HandleOpenAnimationStarted()
        {
            if (gate != null)
            {
                // The short path from the material switch goes through FmodHelper.GetEventPath,
                // and the sound plays once at the gate's current position.
                var eventPath = FmodHelper.GetEventPath(GetOpenEventPath());
                FmodHelper.PlayOneShot(eventPath, gate.transform.position);
            }
        }
        
        private void HandleCloseAnimationStarted()
        {
            if (gate != null)
            {
                var eventPath = FmodHelper.GetEventPath(GetCloseEventPath());
                FmodHelper.PlayOneShot(eventPath, gate.transform.position);
            }
        }

        /// <summary>
        /// Concrete maps to the wooden sounds; an unlisted material returns null.
        /// </summary>
        private string GetOpenEventPath()
        {
            switch (soundMaterialType)
            {
                case SoundMaterialType.Wood:
                    return WoodenOpenPath;
                case SoundMaterialType.Metal:
                    return MetalOpenPath;
                case SoundMaterialType.Concrete:
                    return WoodenOpenPath;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Mirrors GetOpenEventPath with the close events.
        /// </summary>
        private string GetCloseEventPath()
        {
            switch (soundMaterialType)
            {
                case SoundMaterialType.Wood:
                    return WoodenClosePath;
                case SoundMaterialType.Metal:
                    return MetalClosePath;
                case SoundMaterialType.Concrete:
                    return WoodenClosePath;
                default:
                    return null;
            }
        }
    }
}
