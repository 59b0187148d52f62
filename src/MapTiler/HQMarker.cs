/*
 * Moves the icon under this object's great-grandparent, which must exist, and sets its scale once.
 * It then copies this object's position to the icon every LateUpdate and destroys the icon with
 * this object, because the icon is no longer its child.
 */
using UnityEngine;

namespace MapTiler
{
	public class HQMarker : MonoBehaviour
	{
		[SerializeField] private Transform icon;
		[SerializeField] private Vector3 scale;

		private void Start()
		{
			icon.SetParent(transform.parent.parent.parent);
			icon.localScale = scale;
		}
		
		private void OnDestroy()
		{
			if (icon != null)
			{
				Destroy(icon.gameObject);
			}
		}

		private void LateUpdate()
		{
			icon.position = transform.position;
		}
	}
}
