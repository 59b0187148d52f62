/*
 * Swaps a structure's meshes and moves model parts to match its health fraction. Awake subscribes
 * to health updates and state changes. Health updates only apply while the state machine reports
 * Completed, which is tracked in _canUpdate, and entering the repair state forces the full-health
 * model (ratio 1). For both meshes and positions, the entry chosen is the one with the lowest
 * Ratio still above the current fraction, and changes are applied only when that entry differs
 * from the last one applied.
 */
using Gameplay.Units;
using UnityEngine;

namespace Gameplay.Rebuilding
{
    public class StructureHealthModelShower : MonoBehaviour
    {
        [SerializeField] private Structure structure;
        [SerializeField] private HealthModelRatio[] meshes;
        [SerializeField] private HealthPositionRatio[] modelPositions;
        private HealthModelRatio _currentModelRatio;
        private HealthPositionRatio _currentHealthPositionRatio;

        private Health _health;
        /// <summary>
        /// False until a state change reports Completed, so health changes before that leave the
        /// model alone.
        /// </summary>
        private bool _canUpdate;
        private void Awake()
        {
            _health = structure.Health;
            _health.OnHealthUpdated += HandleHealthUpdated;
            structure.StateMachine.OnStateChanged += HandleStateChange;
            // _canUpdate is still false at this point, so this call returns without changing the
            // model.
            HandleHealthUpdated();
        }

        private void OnDestroy()
        {
            _health.OnHealthUpdated -= HandleHealthUpdated;
            structure.StateMachine.OnStateChanged -= HandleStateChange;
        }

        public void HandleStateChange(Structure str)
        {
            // Any state other than Completed stops health-driven updates.
            SetUpdateStatus(structure.StateMachine.IsCompleted);

            if (structure.StateMachine.IsRepairing)
                UpdateModelByRatio(1);
            
            if (structure.StateMachine.IsCompleted)
                HandleHealthUpdated();
        }

        private void SetUpdateStatus(bool canUpdate)
        {
            _canUpdate = canUpdate;
        }

        private void HandleHealthUpdated()
        {
            if (!_canUpdate)
                return;
            
            UpdateModelByRatio(_health.GetHealthAmount01());
        }

        /// <summary>
        /// Entry 0 is both the fallback and the upper cap: only entries whose Ratio is below entry
        /// 0's can replace it. For example, with Ratios [1.01, 0.5, 0.25] and ratio 0.3, entry 1
        /// (0.5) wins because 0.25 is not above 0.3. meshes must be non-empty, but modelPositions
        /// may be null or empty.
        /// </summary>
        private void UpdateModelByRatio(float ratio)
        {
            
            HealthModelRatio modelRatio = meshes[0];

            foreach (var mesh in meshes)
            {
                if (mesh.Ratio > ratio && mesh.Ratio < modelRatio.Ratio) 
                    modelRatio = mesh;
            }

            // Mesh filters are reassigned only when the chosen entry is not the one applied last
            // time.
            if (!ReferenceEquals(_currentModelRatio, modelRatio))
            {
                _currentModelRatio = modelRatio;

                foreach (var meshRendererPair in _currentModelRatio.MeshRendererPairs)
                {
                    meshRendererPair.Filter.mesh = meshRendererPair.Mesh;
                }
            }

            // Without position entries, only the meshes change.
            if(modelPositions == null || modelPositions.Length == 0)
                return;
            
            HealthPositionRatio healthPositionRatio = modelPositions[0];

            foreach (var positionRatio in modelPositions)
            {
                if (positionRatio.Ratio > ratio && positionRatio.Ratio < healthPositionRatio.Ratio) 
                    healthPositionRatio = positionRatio;
            }

            if (!ReferenceEquals(_currentHealthPositionRatio, healthPositionRatio))
            {
                _currentHealthPositionRatio = healthPositionRatio;

                foreach (var modelPositionPair in _currentHealthPositionRatio.ModelPositionPair)
                {
                    modelPositionPair.MeshTransform.localPosition = modelPositionPair.LocalPosition;
                }
            }
        }
    }
}
