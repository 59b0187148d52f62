/*
 * Drives a building's shader state through a MaterialPropertyBlock taken from the raw building's
 * wrapper. Window flags, adaptation style, progress, length and rotation are written as shader
 * properties, then pushed to the MeshRenderer. Glow uses GlowOrderComponent instances added on
 * demand to the building and to each roof element and entrance GameObject, so EnableGlow,
 * MakeGlowFade and DisableGlow all walk those same three kinds of target. Several setters also
 * forward their value to the building's PartialBuildingHandler, keeping it in step with what the
 * shader shows.
 */
using UnityEngine;

namespace Gameplay.Buildings
{
    public class BuildingMaterialChanger
    {
        private readonly Building _building;
        private readonly MeshRenderer _meshRenderer;
        private readonly MaterialPropertyBlock _materialPropertyBlock;
        /// <summary>
        /// Created lazily by EnableGlow or MakeGlowFade and null until then, which DisableGlow
        /// checks for.
        /// </summary>
        private GlowOrderComponent _glowOrder;
        
        /// <summary>
        /// Shader property IDs are resolved once per instance, so each later set uses an int
        /// instead of a string lookup.
        /// </summary>
        private readonly int _windowsId = Shader.PropertyToID("_Windows");
        private readonly int _enforcedId = Shader.PropertyToID("_Enforced");
        private readonly int _brokenWindowsId = Shader.PropertyToID("_BrokenWindows");
        private readonly int _buildingLengthID = Shader.PropertyToID("_Building_Length");
        private readonly int _rotationID = Shader.PropertyToID("_Rotation");
        private readonly int _adaptingProgressID = Shader.PropertyToID("_AdaptingProgress");
        private readonly int _adaptationStyleID = Shader.PropertyToID("_AdaptationStyle");
        private readonly int _showAdaptationProgressID = Shader.PropertyToID("_ShowAdaptationProgress");
        private readonly int _adaptationCompletedID = Shader.PropertyToID("_AdaptationCompleted");
        
        public BuildingMaterialChanger(Building building)
        {
            _building = building;
            _meshRenderer = building.MeshRenderer;
            _materialPropertyBlock = building.RawBuilding.MaterialPropertyBlockWrapper.GetMaterialPropertyBlock();
        }
        
        public void EnableGlow(Color glowColor)
        {
            // The building's own glow component is initialized with the same property block the
            // window and adaptation setters write to, while roof and entrance components each get
            // a fresh block of their own.
            if(_glowOrder == null)
            {
                _glowOrder = _building.gameObject.AddComponent<GlowOrderComponent>();
                _glowOrder.Init(_materialPropertyBlock, _meshRenderer);
            }
            _glowOrder.EnableGlow(glowColor);
            
            // Roof elements whose GameObject is gone are skipped. The others get a glow component
            // on first use, initialized with a new property block and that element's own
            // MeshRenderer, and are reused afterwards.
            for (int i = 0; i < _building.RawBuilding.RoofElements.Count; i++)
            {
                if (_building.RawBuilding.RoofElements[i].GameObject == null)
                {
                    continue;
                }

                var glowOrder = _building.RawBuilding.RoofElements[i].GameObject.GetComponent<GlowOrderComponent>();
                if (glowOrder == null)
                {
                    glowOrder = _building.RawBuilding.RoofElements[i].GameObject.AddComponent<GlowOrderComponent>();
                    var materialPropertyBlock = new MaterialPropertyBlock();
                    glowOrder.Init(materialPropertyBlock, _building.RawBuilding.RoofElements[i].GameObject
                        .GetComponent<MeshRenderer>());
                }
                glowOrder.EnableGlow(glowColor);
            }
            
            // Entrances follow the same pattern as roof elements: skip missing objects, add and
            // initialize a component once, then enable its glow.
            for (int i = 0; i < _building.RawBuilding.Entrances.Count; i++)
            {
                if (_building.RawBuilding.Entrances[i].GameObject == null)
                {
                    continue;
                }
                
                var glowOrder = _building.RawBuilding.Entrances[i].GameObject.GetComponent<GlowOrderComponent>();
                if (glowOrder == null)
                {
                    glowOrder = _building.RawBuilding.Entrances[i].GameObject.AddComponent<GlowOrderComponent>();
                    var materialPropertyBlock = new MaterialPropertyBlock();
                    glowOrder.Init(materialPropertyBlock, _building.RawBuilding.Entrances[i].GameObject
                        .GetComponent<MeshRenderer>());
                }
                glowOrder.EnableGlow(glowColor);
            }
        }
        
        /// <summary>
        /// Only components that already exist are disabled and none are added, so parts that never
        /// glowed are left untouched.
        /// </summary>
        public void DisableGlow()
        {
            if(_glowOrder!= null)
            {
                _glowOrder.DisableGlow();
            }
            
            // Roof elements and entrances without a glow component, or without a GameObject, are
            // skipped.
            for (int i = 0; i < _building.RawBuilding.RoofElements.Count; i++)
            {
                if (_building.RawBuilding.RoofElements[i].GameObject == null)
                {
                    continue;
                }
                
                if (_building.RawBuilding.RoofElements[i].GameObject.GetComponent<GlowOrderComponent>() != null)
                {
                    _building.RawBuilding.RoofElements[i].GameObject.GetComponent<GlowOrderComponent>().DisableGlow();
                }
            }
            
            for (int i = 0; i < _building.RawBuilding.Entrances.Count; i++)
            {
                if (_building.RawBuilding.Entrances[i].GameObject == null)
                {
                    continue;
                }
                
                if (_building.RawBuilding.Entrances[i].GameObject.GetComponent<GlowOrderComponent>() != null)
                {
                    _building.RawBuilding.Entrances[i].GameObject.GetComponent<GlowOrderComponent>().DisableGlow();
                }
            }
        }
        
        /// <summary>
        /// Uses the same lazy setup as EnableGlow but calls Fade, so a fade can also start on parts
        /// that never had glow enabled.
        /// </summary>
        public void MakeGlowFade()
        {
            if(_glowOrder == null)
            {
                _glowOrder = _building.gameObject.AddComponent<GlowOrderComponent>();
                _glowOrder.Init(_materialPropertyBlock, _meshRenderer);
            }
            _glowOrder.Fade();

            for (int i = 0; i < _building.RawBuilding.RoofElements.Count; i++)
            {
                if (_building.RawBuilding.RoofElements[i].GameObject == null)
                {
                    continue;
                }
                
                var glowOrder = _building.RawBuilding.RoofElements[i].GameObject.GetComponent<GlowOrderComponent>();
                if (glowOrder == null)
                {
                    glowOrder = _building.RawBuilding.RoofElements[i].GameObject.AddComponent<GlowOrderComponent>();
                    var materialPropertyBlock = new MaterialPropertyBlock();
                    glowOrder.Init(materialPropertyBlock, _building.RawBuilding.RoofElements[i].GameObject
                        .GetComponent<MeshRenderer>());
                }
                glowOrder.Fade();
            }
            
            for (int i = 0; i < _building.RawBuilding.Entrances.Count; i++)
            {
                if (_building.RawBuilding.Entrances[i].GameObject == null)
                {
                    continue;
                }
                
                var glowOrder = _building.RawBuilding.Entrances[i].GameObject.GetComponent<GlowOrderComponent>();
                if (glowOrder == null)
                {
                    glowOrder = _building.RawBuilding.Entrances[i].GameObject.AddComponent<GlowOrderComponent>();
                    var materialPropertyBlock = new MaterialPropertyBlock();
                    glowOrder.Init(materialPropertyBlock, _building.RawBuilding.Entrances[i].GameObject
                        .GetComponent<MeshRenderer>());
                }
                glowOrder.Fade();
            }
        }

        /// <summary>
        /// The window setters map true and false to the shader ints 1 and 0, and push the block to
        /// the renderer at once.
        /// </summary>
        public void WindowsStateSetter(bool state)
        {
            SetMatPropertyState(_windowsId, state);
        }

        public void EnforcedWindowsSetter(bool state)
        {
            SetMatPropertyState(_enforcedId, state);
        }

        public void BrokenWindowsSetter(bool state)
        {
            SetMatPropertyState(_brokenWindowsId, state);
        }

        /// <summary>
        /// Every int flag setter goes through here, so the renderer is updated after each single
        /// change.
        /// </summary>
        private void SetMatPropertyState(int propertyId, bool state)
        {
            _materialPropertyBlock.SetInt(propertyId, state ? 1 : 0);
            UpdateMeshPropertyBlock();
        }

        /// <summary>
        /// The partial-building handler gets the full style first. The shader only gets a flag, 1
        /// for Vertical and 0 for any other style.
        /// </summary>
        public void SetAdaptationStyle(AdaptationStyle adaptStyle)
        {
            _building.PartialBuildingHandler.SetAdaptationStyle(adaptStyle);
            var state = adaptStyle == AdaptationStyle.Vertical ? 1 : 0;
            _materialPropertyBlock.SetInt(_adaptationStyleID, state);
            UpdateMeshPropertyBlock();
        }

        public void SetAdaptationCompleted(bool adaptationCompleted)
        {
            var state = adaptationCompleted ? 1 : 0;
            _materialPropertyBlock.SetInt(_adaptationCompletedID, state);
            UpdateMeshPropertyBlock();

        }

        public void SetShowingAdaptationProgress(bool shouldShow)
        {
            var state = shouldShow ? 1 : 0;
            _materialPropertyBlock.SetInt(_showAdaptationProgressID, state);
            UpdateMeshPropertyBlock();
        }

        /// <summary>
        /// The length goes to both the partial-building handler, through its SetLenght method, and
        /// the _Building_Length float, and is then pushed.
        /// </summary>
        public void SetLength(float length)
        {
            _building.PartialBuildingHandler.SetLenght(length);
            _materialPropertyBlock.SetFloat(_buildingLengthID, length);
            UpdateMeshPropertyBlock();
        }

        /// <summary>
        /// Rotation and progress are both written before one renderer push, so they appear
        /// together.
        /// </summary>
        public void SetAdaptationValue(float partialValue, float rotation)
        {
            SetRotation(rotation);
            
            SetAdaptingProgress(partialValue);
            UpdateMeshPropertyBlock();
        }

        /// <summary>
        /// Unlike the other public setters, this one does not push the block. The rotation reaches
        /// the renderer on the next UpdateMeshPropertyBlock call from any setter.
        /// </summary>
        public void SetRotation(float rotation)
        {
            _building.PartialBuildingHandler.SetRotation(rotation);
            _materialPropertyBlock.SetFloat(_rotationID, rotation);
        }

        public void SetAdaptationValue(float partialValue)
        {
            SetAdaptingProgress(partialValue);
            UpdateMeshPropertyBlock();
        }

        /// <summary>
        /// Writes only into the block; the calling method pushes it.
        /// </summary>
        private void SetAdaptingProgress(float partialValue)
        {
            _materialPropertyBlock.SetFloat(_adaptingProgressID, partialValue);
        }

        /// <summary>
        /// Re-applies the whole block, so every value set so far, including those written without a
        /// push, reaches the renderer at once.
        /// </summary>
        private void UpdateMeshPropertyBlock()
        {
            _meshRenderer.SetPropertyBlock(_materialPropertyBlock);
        }
    }
}
