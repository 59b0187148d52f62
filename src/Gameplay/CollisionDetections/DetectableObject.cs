/*
 * Marks an object as something CollisionDetector lists and object searches can match, exposing its
 * position and a tag test while reporting no id and an empty type.
 */
using EventsSystem.EventMethods.Attributes;
using Gameplay.ObjectsSearching;
using UnityEngine;

namespace Gameplay.CollisionDetections
{
	[RequireComponent(typeof(Collider))]
	public class DetectableObject : MonoBehaviour, ISearchableObject
	{
		public Vector3 Position => transform.position;

		public bool HasId(string id) => false;
		
		public string Type { get; } = string.Empty;

		[EventMethod("ContainsTag", typeof(DetectableObject), nameof(ContainsTagOptimized))]
		public bool ContainsTag(string objTag)
		{
			return gameObject.CompareTag(objTag);
		}

		/// <summary>
		/// Event-system fast path: reads the tag from the first parameter and writes the answer
		/// into result instead of returning it.
		/// </summary>
		private void ContainsTagOptimized(EventMethod.Parameter[] parameters, EventMethod.WrappedBool result)
		{
			result.Value = ContainsTag(parameters[0].Value);
		}
	}
}
