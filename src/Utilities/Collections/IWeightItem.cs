/*
 * Read-only item with a float weight; because T is covariant, an IWeightItem<Derived> can be used
 * as an IWeightItem<Base>.
 */
namespace Utilities.Collections
{
	public interface IWeightItem<out T>
	{
		T Item { get; }
		float Weight { get; }
	}
}
