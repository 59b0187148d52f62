/*
 * A pooled LineRenderer that draws a path and places a marker at its end. Zenject injection
 * subscribes it to view layer changes, which hide both the line and the marker unless the main UI
 * layer is active, and OnDestroy removes that subscription. The line width and the shader
 * frequency follow the active camera zoom and whether the expedition view is active. They are
 * recomputed on Start and each time UpdatePathEnd moves the marker to the last line point. The
 * pool enables the object on spawn, and on despawn it clears the points and disables the object.
 */
using Gameplay.MapLayers;
using Cameras;
using Expedition;
using JetBrains.Annotations;
using UnityEngine;
using Zenject;

namespace Navigation.Paths
{
    [RequireComponent(typeof(LineRenderer))]
    public class PathLine : MonoBehaviour, IPoolable
    {
        private ViewLayersController _viewLayersController;
        
        [SerializeField]
        private MeshRenderer pathEnd;

        private static readonly int ShaderFrequency = Shader.PropertyToID("_Frequency");
        
        public LineRenderer lineRender;
        private const float MinWidthMultiplier = 2f;
        private const float CameraZoomToWidthMultiplier = 300f;
        private const float ExpeditionWidthMultiplier = 0.5f;
        private const float DefaultCameraFrequency = 0.1f;
        private const float ExpeditionFrequencyMultiplayer = 0.2f;

        [Inject]
        private void Construct(ViewLayersController viewLayersController)
        {
            _viewLayersController = viewLayersController;
            _viewLayersController.OnLayersUpdated += HandleLayersUpdated;
            // Applies the current layer state right away instead of waiting for the next change.
            HandleLayersUpdated(ViewLayersController.ViewLayersData);
        }

        private void Start()
        {
            RefreshSize();
        }

        private void OnDestroy()
        {
            _viewLayersController.OnLayersUpdated -= HandleLayersUpdated;
        }

        private void RefreshSize()
        {
            var cameraZoom = GameCamera.Active.Zoom;
            // The divisor halves in the expedition view, so zoom has double the effect there: at
            // zoom 60 the width is 2 + 60/300 = 2.2 normally and 2 + 60/150 = 2.4 in the
            // expedition view.
            lineRender.widthMultiplier = MinWidthMultiplier +
                                         cameraZoom /
                                         (ExpeditionView.Active ? CameraZoomToWidthMultiplier * ExpeditionWidthMultiplier : CameraZoomToWidthMultiplier);
            // The frequency is 0.1 normally and 0.02 (0.1 × 0.2) in the expedition view.
            lineRender.material.SetFloat(ShaderFrequency, ExpeditionView.Active ? DefaultCameraFrequency * ExpeditionFrequencyMultiplayer : DefaultCameraFrequency);
        }

        private void HandleLayersUpdated(ViewLayersData viewLayersData)
        {
            bool isActive = viewLayersData.IsSpecificLayerActive(SpecificViewLayerType.MainUILayer);

            lineRender.enabled = isActive;
            pathEnd.gameObject.SetActive(isActive);
        }

        public void SetColor(Color color)
        {
            lineRender.material.color = color;
            pathEnd.material.color = color;
        }

        public void SetMaterial(Material material)
        {
            lineRender.material = material;
        }

        public Transform GetPathEnd()
        {
            return pathEnd.transform;
        }
        
        private void OnValidate()
        {
            
        }

        public void OnSpawned()
        {
            gameObject.SetActive(true);
        }

        public void UpdatePathEnd()
        {
            // Expects the line to hold at least one point; the marker sits on the last one.
            pathEnd.transform.position = lineRender.GetPosition(lineRender.positionCount - 1);

            RefreshSize();
        }

        public void OnDespawned()
        {
            // Empties the line so that a reused instance starts with no points.
            lineRender.SetPositions(System.Array.Empty<Vector3>());
            gameObject.SetActive(false);
        }
        
        [UsedImplicitly]
        public class Pool : MonoPoolableMemoryPool<PathLine>
        {
            
        }
    }
}
