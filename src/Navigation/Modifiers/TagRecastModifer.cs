/*
 * Smooths a path by removing middle points. Walking from the end, it drops the point between two
 * others when a graph linecast between those two finds nothing blocking. Nodes with a higher tag
 * penalty than the start node block the line, and a middle point whose nearest node has a tag in
 * ImmutableTags is kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;
using MapOperator.Runtime.Utils.Extensions;

namespace Navigation.Modifiers
{
	[Serializable]
	[AddComponentMenu("Pathfinding/Modifiers/Tag Raycast Modifier")]
	[RequireComponent(typeof(Seeker))]
	public class TagRecastModifer : MonoModifier
	{
		public override int Order => 1000;

		private readonly Filter _cachedFilter = new Filter();
		private readonly NNConstraint _cachedNnConstraint = NNConstraint.None;
		public uint[] ImmutableTags;

		public override void Apply(Path p)
		{
			List<Vector3> vectorPath = p.vectorPath;
			_cachedFilter.path = p;
			_cachedNnConstraint.graphMask = p.nnConstraint.graphMask;
			var isAvailableSkipping = !ImmutableTags.IsNullOrEmpty();
			// After a removal, the next pass keeps the same end point and tests the next earlier
			// point, so several points can collapse into one straight segment. Paths with fewer
			// than three points are left as they are.
			for (int index = vectorPath.Count - 1; index > 1; --index)
			{
				var pointA = vectorPath[index];
				var pointB = vectorPath[index - 2];
				if (isAvailableSkipping)
				{
					var p2Obj = AstarPath.active.GetNearest(vectorPath[index - 1], _cachedNnConstraint).node;
					if (p2Obj != null && ImmutableTags.Contains(p2Obj.Tag))
					{
						continue;
					}
				}
				var node1 = AstarPath.active.GetNearest(pointA, _cachedNnConstraint).node;
				var node2 = AstarPath.active.GetNearest(pointB, _cachedNnConstraint).node;
				if (node1 == null || node2 == null)
				{
					continue;
				}
				NavGraph graph1 = node1.Graph;
				NavGraph graph2 = node2.Graph;
				if (graph1 != graph2)
				{
					continue;
				}
				var linecastableGraph = graph1 as IRaycastableGraph;
				if (linecastableGraph == null)
				{
					continue;
				}
				_cachedFilter.SourcePenalty = p.GetTagPenalty((int)node1.Tag);
				// Linecast returns true on a hit, so only a clear line removes the middle point.
				if (!linecastableGraph.Linecast(pointA, pointB, out GraphHitInfo _, (List<GraphNode>)null, _cachedFilter.cachedDelegate))
				{
					vectorPath.RemoveAt(index - 1);
				}
			}

			p.vectorPath = vectorPath;
		}

		private class Filter
		{
			/// <summary>
			/// A single delegate is reused by every linecast and reads path and SourcePenalty when
			/// called, so both must be set before Linecast runs.
			/// </summary>
			public readonly Func<GraphNode, bool> cachedDelegate;
			public Path path;
			public uint SourcePenalty;

			public Filter() =>
				cachedDelegate = CanTraverse;

			private bool CanTraverse(GraphNode node)
			{
				if (path.GetTagPenalty((int)node.Tag) > SourcePenalty)
				{
					return false;
				}

				return path.CanTraverse(node);
			}
		}
	}
}
