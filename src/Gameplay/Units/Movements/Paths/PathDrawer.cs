/*
 * Draws a unit's current path as a pooled striped line from the unit's position through every
 * waypoint, raised by the configured vertical offset. Queued orders are drawn as dotted segments
 * between consecutive order targets. Lines come from PathLinePoolHolder and go back to it when
 * drawing is turned off, the path is empty, the component is disabled, or the next-order lines are
 * rebuilt. Line colours are looked up by line type in the shared colours config.
 */
using System.Collections.Generic;
using Gameplay.Units.Player;
using Navigation.Paths;
using UnityEngine;

namespace Gameplay.Units.Movements.Paths
{
    public class PathDrawer : MonoBehaviour
    {
        [SerializeField] private bool _draw = true;

        [SerializeField] private Material dottedLineMaterial;
        [SerializeField] private Material stripesLineMaterial;

        private MovementConfig _movementConfig;

        private PathLine _pathLine;
        private List<PathLine> _nextPathLines;

        private LineType _lineType;

        /// <summary>
        /// Turning drawing off despawns the current line at once; turning it on waits for the next
        /// UpdatePath.
        /// </summary>
        public bool Draw
        {
            get => _draw;
            set
            {
                _draw = value;
                if (!_draw)
                {
                    DestroyLine();
                }
            }
        }

        private void Awake()
        {
            _movementConfig = JutsuGamesConfig.Runtime.Configs.GetConfig<MovementConfig>();
            var squadsConfig = JutsuGamesConfig.Runtime.Configs.GetConfig<SquadsConfig>();
            var maxOrdersInQueue = squadsConfig.MaxOrdersInQueue;
            _nextPathLines = new List<PathLine>();
        }

        private void OnDisable()
        {
            DestroyLine();
        }

        public void UpdatePath(Vector3 position, IReadOnlyList<Vector3> path)
        {
            if (!Draw)
            {
                DestroyLine();
                return;
            }

            if (path.Count < 1)
            {
                DestroyLine();
                return;
            }

            // Checks both the reference and the LineRenderer, so a line whose renderer has been
            // destroyed is replaced.
            if (_pathLine == null || !_pathLine.lineRender)
            {
                CreatePath(path);
            }

            // One extra position holds the unit's own location at index 0. Example: 3 waypoints
            // give 4 positions, with the waypoints at indices 1 to 3.
            _pathLine.lineRender.positionCount = path.Count + 1;
            _pathLine.lineRender.SetPosition(0, position + Vector3.up * _movementConfig.verticalLineOffset);
            for (int i = 0; i < path.Count; i++)
            {
                _pathLine.lineRender.SetPosition(i + 1, path[i] + Vector3.up * _movementConfig.verticalLineOffset);
            }

            _pathLine.UpdatePathEnd();
        }

        /// <summary>
        /// Rebuilds all next-order lines from scratch. Each segment runs from order i to order i+1
        /// and takes the colour of the later order's line type. Fewer than two orders draw nothing;
        /// three orders give two dotted segments.
        /// </summary>
        public void UpdateNextPaths(List<Orders.OrderLine> path)
        {
            if (_nextPathLines.Count > 0)
            {
                DespawnNextPath();
            }

            if (path.Count > 1)
            {
                // A single list is reused for every segment and cleared before each spawn.
                List<Vector3> points = new List<Vector3>();

                for (int i = 0; i < path.Count - 1; i++)
                {
                    points.Clear();
                
                    points.Add(path[i].targetPosition);
                    points.Add(path[i + 1].targetPosition);
                
                    var pathLine = PathLinePoolHolder.Spawn(points);
                    pathLine.SetMaterial(dottedLineMaterial);
                    pathLine.SetColor(ColorsMaterialsConfig.Instance.dictionaryColors
                        .typeOffLineColors[path[i + 1].lineType]);
                
                    pathLine.lineRender.SetPosition(0,
                        path[i].targetPosition + Vector3.up * _movementConfig.verticalLineOffset);
                    pathLine.lineRender.SetPosition(1, path[i + 1].targetPosition + Vector3.up * _movementConfig.verticalLineOffset);
                    pathLine.UpdatePathEnd();

                    _nextPathLines.Add(pathLine);
                }
            }
        }

        public void DespawnNextPath()
        {
            foreach (var pathLine in _nextPathLines)
            {
                PathLinePoolHolder.Despawn(pathLine);
            }
            
            _nextPathLines.Clear();
        }


        /// <summary>
        /// Spawns a new striped line for the path, despawning the old one first unless
        /// destroyCurrent is false.
        /// </summary>
        private void CreatePath(IReadOnlyList<Vector3> path, bool destroyCurrent = true)
        {
            if (destroyCurrent)
            {
                DestroyLine();
            }

            _pathLine = PathLinePoolHolder.Spawn(path);
            _pathLine.SetMaterial(stripesLineMaterial);
            _pathLine.SetColor(ColorsMaterialsConfig.Instance.dictionaryColors.typeOffLineColors[_lineType]);
        }

        /// <summary>
        /// Does nothing when there is no line; otherwise returns the line to the pool and clears
        /// the reference.
        /// </summary>
        public void DestroyLine()
        {
            if (_pathLine == null)
            {
                return;
            }

            PathLinePoolHolder.Despawn(_pathLine);
            _pathLine = null;
        }

        /// <summary>
        /// Stores the type for lines created later and recolours the current line right away.
        /// </summary>
        public void SetLineType(LineType lineType)
        {
            _lineType = lineType;
            if (_pathLine != null)
            {
                _pathLine.SetColor(ColorsMaterialsConfig.Instance.dictionaryColors.typeOffLineColors[lineType]);
            }
        }
    }
}
