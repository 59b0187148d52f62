/*
 * An immutable message naming a work and how many workers to assign to it, with one as the
 * default.
 */
namespace Gameplay.Units.Player.Workers.WorkSystem.Signals
{
	public readonly struct AssignWorkersSignal
	{
		public readonly WorkBase WorkBase;
		public readonly int Amount;

		public AssignWorkersSignal(WorkBase workBase, int amount = 1)
		{
			WorkBase = workBase;
			Amount = amount;
		}
	}
}
