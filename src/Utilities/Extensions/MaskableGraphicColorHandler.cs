/*
 * Sets only a UI graphic's alpha by copying its color struct, changing alpha and assigning the
 * copy back.
 */
using UnityEngine.UI;

namespace Utilities.Extensions
{
	public static class MaskableGraphicColorHandler
	{
		public static void SetAlpha(this MaskableGraphic maskableGraphic, float alpha)
		{
			var color = maskableGraphic.color;
			color.a = alpha;
			maskableGraphic.color = color;
		}
	}
}
