/*
 * Read-only view of a map icon: its list of POI data, a pivot vector, a float volume and a culling
 * flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI.MapIcons
{
	public interface IPoiIcon
	{
		List<MapOperator.Runtime.Data.ConvertedData.PoiData> PointsOfInterest { get; }
		Vector3 Pivot { get; }
		float Volume { get; }
		bool Culling { get; }
	}
}
