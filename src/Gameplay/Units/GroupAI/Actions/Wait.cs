/*
 * Behaviour-tree action that stays Running while a countdown of gameplay time drains, then returns
 * Success and rewinds the countdown.
 */
using Controllers.Time;
using BehaviourTreeCore.Nodes;

namespace Gameplay.Units.GroupAI.Actions
{
	public class Wait : Action
	{
		private readonly float _seconds;
		private float _currentTime;

		public Wait(float seconds) => _seconds = seconds;

		protected override BehaviourTreeStatus OnTick()
		{
			// The counter starts at zero, so the first run succeeds on its first tick; later runs
			// wait _seconds.
			if ((_currentTime -= TimeController.GameplayDeltaTime) > 0f)
				return BehaviourTreeStatus.Running;
			_currentTime = _seconds;
			return BehaviourTreeStatus.Success;
		}
	}
}
