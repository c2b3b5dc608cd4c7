using UnityEngine;

namespace MyExtensions
{
	/// <summary>
	/// Sizes a RectTransform, or places one of its corners at a point of its parent's space,
	/// whatever its pivot.
	/// </summary>
	public static class RectTransformExtensions
	{
		public static void SetSize(this RectTransform trans, Vector2 size)
		{
			trans.sizeDelta = size;
		}

		public static void SetLeftTopPosition(this RectTransform trans, Vector2 point)
		{
			Place(trans, point, 0, 1);
		}

		public static void SetRightTopPosition(this RectTransform trans, Vector2 point)
		{
			Place(trans, point, 1, 1);
		}

		public static void SetLeftBottomPosition(this RectTransform trans, Vector2 point)
		{
			Place(trans, point, 0, 0);
		}

		public static void SetRightBottomPosition(this RectTransform trans, Vector2 point)
		{
			Place(trans, point, 1, 0);
		}

		// The corner (cornerX, cornerY), each 0 or 1, lies (corner - pivot) * size from the pivot.
		static void Place(RectTransform trans, Vector2 point, float cornerX, float cornerY)
		{
			Vector2 size = trans.rect.size;
			trans.localPosition = new Vector3(point.x - (cornerX - trans.pivot.x) * size.x, point.y - (cornerY - trans.pivot.y) * size.y, trans.localPosition.z);
		}
	}
}
