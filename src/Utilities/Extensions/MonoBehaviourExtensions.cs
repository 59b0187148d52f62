/*
 * Offers a null test that sees destroyed MonoBehaviours, a random generator seeded per object, and
 * a debug name built from the transform hierarchy.
 */
using System.Text;
using Unity.Mathematics;
using UnityEngine;
using Random = Unity.Mathematics.Random;

namespace Utilities.Extensions
{
	public static class MonoBehaviourExtensions
	{
		public static bool IsNull(this object obj)
		{
			var monoBehaviour = obj as MonoBehaviour;
			if (!ReferenceEquals(monoBehaviour, null))
			{
				// Unity's overloaded == reports a destroyed object as null, which a plain
				// reference test on object would not.
				return monoBehaviour == null;
			}

			return obj == null;
		}

		public static Random GetRandom(this MonoBehaviour monoBehaviour)
		{
			// Seeded from the instance ID, so the same object gives the same sequence on each
			// call.
			return Random.CreateFromIndex((uint)Mathf.Abs(monoBehaviour.GetInstanceID() % uint.MaxValue));
		}

		/// <summary>
		/// для отладки, имя со всеми родителями, через -
		/// если вдруг различных названий обьектов не хватает
		/// </summary>
		public static string FullName(this MonoBehaviour monoBehaviour)
		{
			var stringBuilder = new StringBuilder();
			// Walks from this transform up to the root, giving for example "Child-Parent-Root-"
			// with a trailing dash.
			for (var t = monoBehaviour.transform; t != null; t = t.parent)
			{
				stringBuilder.Append(t.name).Append("-");
			}

			return stringBuilder.ToString();
		}
	}
}
