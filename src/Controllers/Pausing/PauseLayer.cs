/*
 * Base for a pause layer: ApplyPause switches something off and RevertPause switches it back on.
 */
namespace Controllers.Pausing
{
	internal abstract class PauseLayer
	{
		public abstract void ApplyPause();
		public abstract void RevertPause();
	}
}
