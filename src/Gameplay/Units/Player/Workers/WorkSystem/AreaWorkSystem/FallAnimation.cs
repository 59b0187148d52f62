/*
 * Coroutine helpers that tip an object over and then sink it out of view, driven by a config's
 * durations, fall angle, easing curve and height offset. Fall rotates the object and can lift an
 * active shadow alongside it. Hide then moves the object vertically. Both advance by
 * TimeController.GameplayDeltaTime each frame and snap to their end values after the loop.
 */
using System.Collections;
using System.Collections.Generic;
using Controllers.Time;
using UnityEngine;
using Core.Configs;

namespace Gameplay.Units.Player.Workers.WorkSystem.AreaWorkSystem
{
	public class FallAnimation
	{
		readonly FallAnimConfig _fallAnimConfig;
		/// <summary>
		/// A single instance is reused for every yield in both coroutines.
		/// </summary>
		WaitForEndOfFrame _waitForEndOfFrame;
		public FallAnimation(FallAnimConfig fallAnimConfig)
		{
			_fallAnimConfig = fallAnimConfig;
			_waitForEndOfFrame = new WaitForEndOfFrame();
		}

		public IEnumerator Fall(GameObject gameObject, GameObject shadow = null)
		{
			var animDuration = _fallAnimConfig.FallTimeRTS;
			var elapsedTime = 0.0f;
			var shadowStartPosition = Vector3.zero;
			var shadowEndPosition = Vector3.zero;
			var startRotation = gameObject.transform.rotation;
			// Keeps the current Y heading, sets X to the configured fall angle and adds a fixed 15
			// degree Z tilt. For example, FallAngle 90 on an object facing Y 30 ends at (90, 30,
			// 15).
			var endRotation = Quaternion.Euler(new Vector3(_fallAnimConfig.FallAngle, 
				gameObject.transform.rotation.eulerAngles.y, 15f));
			// The shadow start and end positions are taken only if the shadow is active at the
			// start; otherwise both stay at zero.
			if (shadow != null && shadow.activeSelf)
			{
				shadowStartPosition = shadow.transform.localPosition;
				// The shadow is lifted 6 units in its parent's local Y over the fall.
				shadowEndPosition = shadow.transform.localPosition + new Vector3(0f, 6f, 0f);
			}

			while (elapsedTime < animDuration)
			{
				// If GameplayDeltaTime is zero, elapsedTime does not grow and the loop keeps
				// yielding without progress. On the last step t can pass 1, for example 0.9 + 0.2
				// over a duration of 1 gives 1.1, before the curve is evaluated.
				elapsedTime += TimeController.GameplayDeltaTime;
				float t = elapsedTime / animDuration;
				float evaluatedT = _fallAnimConfig.AnimationCurve.Evaluate(t);
				// Quaternion.Lerp clamps its factor to 0..1, so a curve output outside that range
				// does not overshoot the end rotation.
				gameObject.transform.rotation = Quaternion.Lerp(startRotation, endRotation, evaluatedT);
				if (shadow != null && shadow.activeSelf)
				{
					// The shadow's world rotation is reset every frame so it stays flat while the
					// parent tilts.
					shadow.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
					shadow.transform.localPosition = Vector3.Lerp(shadowStartPosition, shadowEndPosition, evaluatedT);
				}

				yield return _waitForEndOfFrame;
			}

			// The snap gives the exact end pose even if the last curve sample was not 1. A zero or
			// negative duration skips the loop and jumps straight here.
			gameObject.transform.rotation = endRotation;
			if (shadow != null && shadow.activeSelf)
			{
				shadow.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
				shadow.transform.localPosition = shadowEndPosition;
			}
		}

		public IEnumerator Hide(GameObject gameObject)
		{
			var animDuration = _fallAnimConfig.AfterFallHideTime;
			var elapsedTime = 0.0f;
			var startPosition = gameObject.transform.position;
			var endPosition = startPosition;
			// HideYValue is added to the world Y, so a negative value sinks the object and a
			// positive value raises it.
			endPosition.y += _fallAnimConfig.HideYValue;

			while (elapsedTime < animDuration)
			{
				elapsedTime += TimeController.GameplayDeltaTime;
				float t = (elapsedTime) / animDuration;
				// Vector3.Lerp clamps t, so a t above 1 on the last frame lands exactly on
				// endPosition.
				gameObject.transform.position = Vector3.Lerp(startPosition, endPosition, t);
				yield return _waitForEndOfFrame;
			}

			gameObject.transform.position = endPosition;
		}

	}
	
}
