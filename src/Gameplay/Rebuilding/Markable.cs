/*
 * Keeps the set of objects currently blocking a markable object and shows it valid only when that
 * set is empty. Several blockers can therefore mark it invalid independently, each removing only
 * its own entry.
 */
namespace Gameplay.Rebuilding
{
	public class Markable
	{
		private readonly System.Collections.Generic.HashSet<object> _overlappingObjects = new();
		private readonly IMarkableObject _markableObject;

		public Markable(IMarkableObject markableObject)
		{
			_markableObject = markableObject;
		}

		public void MarkValid(object blockingObject)
		{
			RemoveNullObstacleMarkers();

			// Removing a blocker that was never added is harmless. The valid state is still shown
			// if no other blockers remain.
			_overlappingObjects.Remove(blockingObject);

			if (_overlappingObjects.Count == 0)
			{
				_markableObject.SetVisuallyValidState(true);
			}
		}

		public void MarkInvalid(object blockingObject)
		{
			RemoveNullObstacleMarkers();

			_overlappingObjects.Add(blockingObject);

			if (_overlappingObjects.Count != 0)
			{
				_markableObject.SetVisuallyValidState(false);
			}
		}

		private void RemoveNullObstacleMarkers()
		{
			// Drops plain nulls and destroyed Unity objects, whose overloaded == compares equal to
			// null. A destroyed blocker therefore cannot keep the object marked invalid.
			_overlappingObjects.RemoveWhere(marker => marker == null || (marker is UnityEngine.Object unityObject && unityObject == null));
		}
	}
}
