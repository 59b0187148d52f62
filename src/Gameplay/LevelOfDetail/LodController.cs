/*
 * Maps camera zoom to a detail level and broadcasts changes to it. It hands the signal to
 * LodModelSwitcher, follows the active camera's zoom events, and applies the current zoom once on
 * construction; the static CurrentLodLevel lets other code read the level.
 */
using Cameras;
using JutsuGamesConfig.Runtime;
using Zenject;

namespace Gameplay.LevelOfDetail
{
    public class LodController
    {
        public static int CurrentLodLevel { get; private set; }
        
        private readonly OnLodChangeSignal _onLodChangeSignal;
        private readonly GameCameraParameters _cameraConfig = Configs.GetConfig<GameCameraParameters>();

        [Inject]
        public LodController(OnLodChangeSignal onLodChangeSignal)
        {
            _onLodChangeSignal = onLodChangeSignal;
            
            Units.LodModelSwitcher.SetLodController(onLodChangeSignal);
            
            GameCamera.Active.OnZoomChange += OnZoomChanged;
            OnZoomChanged(GameCamera.Active.Zoom);
        }

        private void OnZoomChanged(float zoom)
        {
            var currentLodIndex = _cameraConfig.GetZoom(zoom).index;
            // CurrentLodLevel starts at 0, so no signal fires at construction when the initial
            // zoom maps to index 0.
            if (CurrentLodLevel != currentLodIndex)
            {
                ChangeLod(currentLodIndex);
            }
            
            // Shader camera values are refreshed on every zoom change, even when the level stays
            // the same.
            GameCamera.Active.UpdateShaderCameraValues();
        }

        private void ChangeLod(int lodLevel)
        {
            CurrentLodLevel = lodLevel;
            _onLodChangeSignal.Fire(lodLevel);
        }
    }
}
