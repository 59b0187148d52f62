/*
 * Computes the squared length of a float3 without a square root; (1, 2, 2) gives 9.
 */
using Unity.Mathematics;

namespace Utilities.Extensions
{
	public static class NativeStructsExtensions
	{
		public static float SqrMagnitude(this float3 float3)
		{
			return float3.x * float3.x + float3.y * float3.y + float3.z * float3.z;
		}
	}
}
