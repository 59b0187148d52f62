/*
 * Immutable signal that carries only the id of an action to start.
 */
namespace EventsSystem.Signals
{
	public readonly struct StartActionSignal
	{
		public readonly string ID;

		public StartActionSignal(string id)
		{
			ID = id;
		}
	}
}
