/*
 * Turns vertical mouse movement into a building adaptation value between 0 and 1. `SetBuilding`
 * switches the building's material to the vertical style and projects two points through the
 * markers camera: the building's position and that position plus its highest mesh vertex. Those
 * two screen heights become the drag range. While the button is held, `OnUpdate` maps the mouse
 * height into that range, clamps the result through the base class, raises `OnAdaptValueChanged`,
 * and pushes the value to the material changer.
 */
using Cameras;
using Gameplay.Buildings;
using GameInput.Interfaces;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;

namespace UI
{
    public class VerticalAdaptCursor : PartialAdaptCursor, IResettableCursor
    {
        /// <summary>
        /// Screen-space ends of the drag range: the building's base and its highest vertex, both
        /// set by `SetBuilding`.
        /// </summary>
        private Vector2 _minimalScreenPosition;
        private Vector2 _maxScreenPosition;

        public override void SetBuilding(Building building, float minAdaptVolume, float minStartDragTime, bool isExtraAdapt = false)
        {
            base.SetBuilding(building, minAdaptVolume, minStartDragTime, isExtraAdapt);

            Building.BuildingMaterialChanger.SetAdaptationStyle(AdaptationStyle.Vertical);

            var maxVertexPosition = GetMaxVertexPosition();
            var camera = GameCamera.Active.MarkersCamera;
            var buildingPosition = building.transform.position;

            _minimalScreenPosition = camera.WorldToScreenPoint(buildingPosition).ToVector2XY();
            _maxScreenPosition = camera.WorldToScreenPoint(buildingPosition + maxVertexPosition).ToVector2XY();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (IsPressed)
            {
                ChangeAdaptParams(Input.mousePosition);
            }
        }
        
        private void ChangeAdaptParams(Vector2 currPosition)
        {
            // `InverseLerp` maps the mouse height onto 0..1 and clamps it. With a min of 200, a
            // max of 600 and a mouse Y of 500, the value is 0.75. A pointer below 200 gives 0, and
            // equal ends also give 0.
            AdaptValue = Mathf.InverseLerp(_minimalScreenPosition.y, _maxScreenPosition.y, currPosition.y);
            AdaptValue = ClampAdaptValue(AdaptValue);

            OnAdaptValueChanged?.Invoke(AdaptValue);
            Building.BuildingMaterialChanger.SetAdaptationValue(AdaptValue);
        }

        /// <summary>
        /// Returns the first vertex with the greatest local Y. The search starts at the origin, so
        /// a mesh with no vertex above Y = 0 returns zero and the drag range collapses to a single
        /// height.
        /// </summary>
        private Vector3 GetMaxVertexPosition()
        {
            var mostUpDirVector = Vector3.zero;
            var verticesArray = Building.Mesh.vertices;

            foreach (var currVertexPosition in verticesArray)
            {
                if (currVertexPosition.y > mostUpDirVector.y)
                {
                    mostUpDirVector = currVertexPosition;
                }
            }

            return mostUpDirVector;
        }
    }
}
