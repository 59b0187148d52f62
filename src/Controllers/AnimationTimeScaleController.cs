/*
 * Keeps a list of character animation controllers and sets the time speed multiplier on them. A
 * newly added controller takes the current TimeController multiplier at once, and
 * SetSpeedToAnimators sets a new multiplier on each registered controller.
 */
using System.Collections.Generic;
using Animations;
using UnityEngine;

namespace Controllers
{
	public class AnimationTimeScaleController
	{
		private readonly List<CharacterAnimationController> _animators = new List<CharacterAnimationController>();

		public void AddAnimator(CharacterAnimationController animator)
		{
			animator.SetAnimatorSpeed(Time.TimeController.SpeedMultiplier);
			_animators.Add(animator);
		}

		public void RemoveAnimator(CharacterAnimationController animator)
		{
			_animators.Remove(animator);
		}

		public void SetSpeedToAnimators(float timeSpeedMultiplier)
		{
			foreach (var animator in _animators)
			{
				animator.SetAnimatorSpeed(timeSpeedMultiplier);
			}
		}
	}
}
