/*
 * Behaviour-tree action that returns Failure while a countdown of gameplay time drains, then
 * returns Success and rewinds the countdown.
 */
using Controllers.Time;
using BehaviourTreeCore.Nodes;
namespace Gameplay.Units.GroupAI.Actions
{
	public class WaitAndContinue : Action
	{
		private readonly float time;
		private float currentTime;

		public WaitAndContinue(float time) => this.time = time;

		protected override BehaviourTreeStatus OnTick()
		{
			// The counter starts at zero, so the first tick succeeds; later ones fail until time
			// has elapsed.
			if ((currentTime -= TimeController.GameplayDeltaTime) > 0f)
				return BehaviourTreeStatus.Failure;
			currentTime = time;
			return BehaviourTreeStatus.Success;
		}
	}
}
