/*
 * Extension methods for RectTransform. The visibility tests project the four world corners and
 * count how many fall inside the screen rectangle. Setters change one axis of local position or
 * sizeDelta, and SetPivot changes the pivot without moving the rect.
 */
using UnityEngine;

public static class RectTransformExtensions
{
		static int CountCornersVisibleFrom(this RectTransform rectTransform, Camera camera = null)
		{
				// Rect.Contains with a Vector3 ignores z and only tests x and y.
				Rect screenBounds = new Rect(0f, 0f, Screen.width, Screen.height); // Screen space bounds (assumes camera renders across the entire screen)
				Vector3[] objectCorners = new Vector3[4];
				rectTransform.GetWorldCorners(objectCorners);

				int visibleCorners = 0;
				for (var i = 0; i < objectCorners.Length; i++)
				{
						Vector3 tempScreenSpaceCorner; // Cached
						if (camera != null)
						{
								tempScreenSpaceCorner = camera.WorldToScreenPoint(objectCorners[i]);
						}
						else
						{
								// Without a camera, world corners are used as screen coordinates,
								// as on overlay canvases where world units are pixels.
								tempScreenSpaceCorner = objectCorners[i];
						}
						if (screenBounds.Contains(tempScreenSpaceCorner))
						{
								visibleCorners++;
						}
				}

				return visibleCorners;
		}

		public static bool IsFullyVisibleFrom(this RectTransform rectTransform, Camera camera = null)
		{
				// An inactive object counts as not visible wherever it lies.
				if (!rectTransform.gameObject.activeInHierarchy)
						return false;

				return CountCornersVisibleFrom(rectTransform, camera) == 4; // True if all 4 corners are visible
		}

		public static bool IsVisibleFrom(this RectTransform rectTransform, Camera camera = null)
		{
				if (!rectTransform.gameObject.activeInHierarchy)
						return false;

				return CountCornersVisibleFrom(rectTransform, camera) > 0; // True if any corners are visible
		}

		public static void SetLocalPositionX(this RectTransform rectTransform, float xValue)
		{
				Vector3 newPos = rectTransform.localPosition;
				newPos.x = xValue;
				rectTransform.localPosition = newPos;
		}

		public static void SetLocalPositionY(this RectTransform rectTransform, float yValue)
		{
				Vector3 newPos = rectTransform.localPosition;
				newPos.y = yValue;
				rectTransform.localPosition = newPos;
		}    
		
		/// <summary>
		/// sizeDelta.x equals the width only when the horizontal anchors coincide.
		/// </summary>
		public static void SetWidthX(this RectTransform rectTransform, float xValue)
		{
				Vector2 newSize = rectTransform.sizeDelta;
				newSize.x = xValue;
				rectTransform.sizeDelta = newSize;
		}

		public static void SetHeightY(this RectTransform rectTransform, float yValue)
		{
				Vector2 newSize = rectTransform.sizeDelta;
				newSize.y = yValue;
				rectTransform.sizeDelta = newSize;
		}
		
		public static void SetPivot(this RectTransform rectTransform, Vector2 pivot)
		{
				if (rectTransform == null) return;

				Vector2 size = rectTransform.rect.size;
				// For a 200x100 rect moving its pivot from (0.5,0.5) to (0,0), deltaPivot is
				// (0.5,0.5) and the position shifts by -(100,50), so the rect stays in place.
				Vector2 deltaPivot = rectTransform.pivot - pivot;
				Vector3 deltaPosition = new Vector3(deltaPivot.x * size.x, deltaPivot.y * size.y);
				rectTransform.pivot = pivot;
				rectTransform.localPosition -= deltaPosition;
		}
}
