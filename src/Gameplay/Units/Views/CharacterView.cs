/*
 * Controls how a character is shown: its whole object, blob shadow, ground circle and
 * level-of-detail model. The circle follows the view layer state and is shown only while the main
 * UI layer is active, through a handler subscribed at injection and removed on destroy.
 */
using Gameplay.MapLayers;
using ModestTree;
using UnityEngine;
using VFX;
using Zenject;

namespace Gameplay.Units.Views
{
    public class CharacterView : MonoBehaviour
    {
        [SerializeField] private LodModelSwitcher _lodModelSwitcher;
        [SerializeField] private GameObject _blobShadow;
        [SerializeField] private BloodEffect _bloodEffect;
        [SerializeField] private Renderer _circleRenderer;

        private static readonly int ColorFade = Shader.PropertyToID("_ColorFade");
        private static readonly int VertexOffsetId = Shader.PropertyToID("_VertexOffset");

        private ViewLayersController _viewLayersController;

        public BloodEffect BloodEffect => _bloodEffect;

        [Inject]
        public void Inject(ViewLayersController viewLayersController)
        {
            _viewLayersController = viewLayersController;
            // Subscribing here pairs with the unsubscribe in OnDestroy, so a destroyed view stops
            // receiving layer updates.
            _viewLayersController.OnLayersUpdated += OnLayerUpdated;
        }

        private void OnDestroy()
        {
            _viewLayersController.OnLayersUpdated -= OnLayerUpdated;
        }

        private void OnLayerUpdated(ViewLayersData data)
        {
            SetCircleState(data.IsSpecificLayerActive(SpecificViewLayerType.MainUILayer));
        }

        public void EnableRenderer()
        {
            gameObject.SetActive(true);
        }
        public void DisableRenderer()
        {
            gameObject.SetActive(false);
        }
        
        public void SetCircleColor(Color color)
        {
            // The comparison reads sharedMaterial, while the write goes through material, which
            // gives this renderer its own copy so the color change stays on this character.
            if (_circleRenderer == null || _circleRenderer.sharedMaterial.color == color) return;
            _circleRenderer.material.color = color;
        }

        public void SetCircleState(bool active)
        {
            if (_circleRenderer == null) return;
            _circleRenderer.gameObject.SetActive(active);
        }

        public void DisableLodSwitching()
        {
            // Pins the model at level 1 before switching stops and hides the circle; a later layer
            // update or SetCircleState call can show the circle again.
            _lodModelSwitcher.LoadModel(1);
            _lodModelSwitcher.DisableSwitching();
            SetCircleState(false);
        }

        public void EnableShadow()
        {
            _blobShadow.gameObject.SetActive(true);
        }

        public void DisableShadow()
        {
            _blobShadow.gameObject.SetActive(false);
        }

        private void OnValidate()
        {
            // Editor-time check that the two required references are assigned; the circle renderer
            // is optional and null-checked wherever it is used.
            Assert.IsNotNull(_lodModelSwitcher);
            Assert.IsNotNull(_blobShadow);
        }
    }
}
