/*
 * Ways to handle a bad weight, either setting it to one or throwing on add; SetWeightToOne is the
 * zero default.
 */
namespace Utilities.Collections
{
	public enum WeightErrorHandlingType
	{
		SetWeightToOne,
		ThrowExceptionOnAdd,
	}
}
