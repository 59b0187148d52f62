/*
 * Abstract structure appearance that subclasses switch between a valid look and an invalid look.
 */
namespace Gameplay.Rebuilding
{
    public abstract class ValidatableAppearance : StructureAppearance
    {
        public abstract void MarkValid();
        public abstract void MarkInvalid();
    }
}
