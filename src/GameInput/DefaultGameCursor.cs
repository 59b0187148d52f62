/*
 * Standard cursor that forwards short primary clicks and every secondary release to the clickable
 * under the mouse.
 */
namespace GameInput
{
    public class DefaultGameCursor : GameCursor
    {
        public override void OnReleasedPrimary(float holdTime)
        {
            // A release after more than 0.16 s of holding is not treated as a click.
            if (holdTime > HoldTimeForClick)
            {
                return;
            }

            base.OnReleasedPrimary(holdTime);
            GetClickableObjectUnderPoint?.OnReleasedPrimary(this);
        }

        public override void OnReleasedSecondary(float holdTime)
        {
            base.OnReleasedSecondary(holdTime);

            GetClickableObjectUnderPoint?.OnReleasedSecondary(this);
        }
    }
}
