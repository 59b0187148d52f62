/*
 * Base for rules checked against merged zone stats and the center tile's stats.
 */
using MapOperator.Runtime.Data.Dto;

namespace MapTiler.TileValidation.Requirement
{
	public abstract class Requirement
	{
		public abstract bool Validate(TileStats zone, TileStats center);

	}
}
