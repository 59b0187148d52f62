/*
 * Config asset of fall animation tuning: a fall time and its curve, a model stay time, a fall
 * angle, a hide delay after the fall, and a Y value. Each is serialized privately and exposed
 * read-only.
 */
using JutsuGamesConfig.Runtime;
using UnityEngine;

namespace Core.Configs
{
	[CreateAssetMenu(fileName = "FallAnimConfig", menuName = "Configs/AnimConfig/FallAnimConfig", order = 0)]
	public class FallAnimConfig : Config
	{
		[SerializeField] private float fallTimeRTS;
		[SerializeField] private AnimationCurve animationCurve;

		[SerializeField] private float modelStayTimeRTS;
		[SerializeField] private float fallAngle;
		[SerializeField] private float afterFallHideTime;
		[SerializeField] private float hideYValue;

		public float FallTimeRTS => fallTimeRTS;
		public AnimationCurve AnimationCurve => animationCurve;
		public float ModelStayTimeRTS => modelStayTimeRTS;
		public float AfterFallHideTime => afterFallHideTime;
		public float FallAngle => fallAngle;
		public float HideYValue => hideYValue;
	}
}
