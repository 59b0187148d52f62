using UnityEngine;

namespace Utilities.Extensions
{
	public static class TransformExtensions
	{
		/// <summary>
		///     Finds child transform by name and creates new one if not found
		/// </summary>
		public static Transform GetChild(this Transform parent, string name, bool create = true)
		{
			// Find accepts a slash path to nested children, but creation makes one direct child
			// with the literal name. With create false, a missing child returns null.
			var child = parent.Find(name);

			if (create && !child)
			{
				child = parent.CreateChild(name);
			}

			return child;
		}

		/// <summary>
		///     Create new transform and sets it as child of other one
		/// </summary>
		public static Transform CreateChild(this Transform parent, string name, bool worldPositionStays = false)
		{
			// By default the child keeps its local values, so it sits at the parent's origin.
			var child = new GameObject(name).transform;

			child.SetParent(parent, worldPositionStays);

			return child;
		}

		/// <summary>
		///     Destroy all child objects
		/// </summary>
		public static void DestroyChildren(this Transform parent)
		{
			// Destroy is deferred to the end of the frame, so the children stay enumerable during
			// this loop.
			foreach (Transform child in parent)
			{
				Object.Destroy(child.gameObject);
			}
		}

		/// <summary>
		///     Destroy all child objects of specific type
		/// </summary>
		public static void DestroyChildrenOfType<T>(this Transform parent) where T : MonoBehaviour
		{
			// Includes components on the parent itself, so a parent holding T is destroyed too.
			// Inactive children are skipped.
			var children = parent.GetComponentsInChildren<T>();

			foreach (var child in children)
			{
				Object.Destroy(child.gameObject);
			}
		}

		/// <summary>
		///     Logs path to object from the root
		/// </summary>
		public static string GetPath(this Transform current)
		{
			// The root gets a leading slash, giving paths like "/Root/Child".
			if (current.parent == null)
			{
				return "/" + current.name;
			}

			return current.parent.GetPath() + "/" + current.name;
		}
	}
}
