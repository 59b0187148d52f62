/*
 * Builds layer masks from the wall, building and gate layer names, OR-ing one bit for each layer
 * that exists in the project.
 */
using UnityEngine;

namespace Utilities.Extensions
{
	public static class LayersUtils
	{
		private const string WallLayer = "Wall";
		private const string BuildingLayer = "Building";
		private const string GateLayer = "Gate";

		public static LayerMask WithGates
		{
			get
			{
				int mask = Combine(WallLayer, 0);
				mask = Combine(BuildingLayer, mask);
				mask = Combine(GateLayer, mask);
				return (LayerMask)mask;
			}
		}

		public static LayerMask WithoutGates
		{
			get
			{
				int mask = Combine(WallLayer, 0);
				mask = Combine(BuildingLayer, mask);
				return (LayerMask)mask;
			}
		}

		public static int Combine(string layerName, int mask)
		{
			// NameToLayer returns -1 for an undefined layer, which is skipped and leaves the mask
			// unchanged. For example, layer 8 adds bit 1 << 8 = 256.
			int layer = LayerMask.NameToLayer(layerName);
			if (layer != -1)
			{
				mask |= (1 << layer);
			}
			return mask;
		}
	}
}
