/*
 * A* Pathfinding graph modifier that re-applies a tagged node link when recast tiles containing
 * this object's position are recalculated. Before scans and graph updates it subscribes to each
 * RecastGraph's tile event, and it unsubscribes on disable. A matching tile queues the link
 * application as a work item on the active AstarPath.
 */
using Pathfinding;
using UnityEngine;

namespace Navigation {
    public class NodeLinkConnectionModifier : GraphModifier {
        [SerializeField]
        private TaggedNodeLink _nodeLink;

        public override void OnGraphsPreUpdate() {
            base.OnGraphsPreUpdate();
            ValidateSubscriptions();
        }

        public override void OnPreScan() {
            base.OnPreScan();
            ValidateSubscriptions();
        }

        protected override void OnDisable() {
            base.OnDisable();
            if (AstarPath.active == null) return;

            foreach (var graph in AstarPath.active.graphs) {
                if (graph is RecastGraph recastGraph) {
                    recastGraph.OnRecalculatedTiles -= RecalculatedTiles;
                }
            }
        }

        private void ValidateSubscriptions() {
            if (!enabled) return;

            foreach (var graph in AstarPath.active.graphs) {
                if (graph is RecastGraph recastGraph) {
                    // Removing before adding leaves exactly one subscription, however often scans
                    // and updates call this.
                    recastGraph.OnRecalculatedTiles -= RecalculatedTiles;
                    recastGraph.OnRecalculatedTiles += RecalculatedTiles;
                }
            }
        }

        private void RecalculatedTiles(NavmeshTile[] tiles) {
            Vector3 pos = transform.position;

            foreach(NavmeshTile tile in tiles) {
                // The first tile whose bounds contain the position triggers Apply, and the method
                // returns. This queues the link at most once per recalculation.
                if (tile.bbTree.Size.Contains(pos, true)) {
                    Apply();
                    return;
                }
            }
        }

        public void Apply() {
            // A work item runs when the pathfinder permits graph changes, not inside the tile
            // callback.
            AstarPath.active.AddWorkItem(NodeLinkApply);
        }

        private void NodeLinkApply() {
            _nodeLink.Apply(true);
        }
    }
}
