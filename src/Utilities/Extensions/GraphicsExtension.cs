/*
 * Tint and fade helpers for sprites and line renderers, built on DOTween. Color is a struct, so
 * each setter copies the color, changes one part of it and assigns the copy back. DOBlink builds
 * one sprite's pulse sequence, and DoBlink runs several of those in parallel inside one outer
 * sequence.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Utilities.Extensions
{
	public static class GraphicsExtension
	{
		public static void ChangeColorAndStayAlpha(this SpriteRenderer g, Color newColor)
		{
			// Keeps the renderer's current alpha, so only the RGB channels change.
			var curAlpha = g.color.a;
			newColor.a = curAlpha;
			g.color = newColor;
		}

		public static void ChangeAlpha(this SpriteRenderer g, float newAlpha)
		{
			var color = g.color;
			color.a = newAlpha;
			g.color = color;
		}

		public static Color ChangeAlpha(this Color c, float newAlpha)
		{
			c.a = newAlpha;
			return c;
		}

		public static Tweener DOFade(this LineRenderer lineRenderer, float endValueA, float endValueB, float duration)
		{
			// Both ends keep their current RGB and only alpha is tweened. Start colors are read
			// from the renderer at call time.
			Color2 startValue = new Color2(lineRenderer.startColor, lineRenderer.endColor);
			Color startValueColorA = lineRenderer.startColor;
			startValueColorA.a = endValueA;

			Color startValueColorB = lineRenderer.endColor;
			startValueColorB.a = endValueB;

			Color2 endValue = new Color2(startValueColorA, startValueColorB);

			return lineRenderer.DOColor(startValue, endValue, duration);
		}

		public static Sequence DOBlink(this SpriteRenderer target, float tickDuration, int ticks, float endValue = 1.0f)
		{
			Sequence seq = DOTween.Sequence(target);
			for (int i = 0; i < ticks; i++)
			{
				// One tick fades up to endValue and then down to 0, each half taking tickDuration
				// / 2. For example, 3 ticks of 1 second run for 3 seconds and end fully
				// transparent.
				seq.Append(target.DOFade(endValue, tickDuration * 0.5f));
				seq.Append(target.DOFade(0f, tickDuration * 0.5f));
			}

			return seq;
		}

		public static Sequence DoBlink(float tickDuration, int ticks, Object target, float endValue = 1.0f, params SpriteRenderer[] renderers)
		{
			Sequence seq = DOTween.Sequence(target);

			foreach (var i in renderers)
			{
				// Inserting every child sequence at time 0 makes all renderers blink together. An
				// empty renderers array yields an empty sequence.
				seq.Insert(0f, DOBlink(i, tickDuration, ticks, endValue));
			}

			return seq;
		}
	}
}
