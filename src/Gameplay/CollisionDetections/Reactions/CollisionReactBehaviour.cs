/*
 * Base for behaviours that react to one CollisionDetector on behalf of a Group. The constructor
 * subscribes the three abstract handlers to the detector's events and Dispose unsubscribes them,
 * so subclasses only implement the reactions.
 */
using System;
using Core;
using Gameplay.Units;
using UnityEngine.Assertions;
using Object = UnityEngine.Object;

namespace Gameplay.CollisionDetections.Reactions
{
	public abstract class CollisionReactBehaviour : IDisposable
	{
		protected readonly Group Group;
		private readonly CollisionDetector _collisionDetector;

		protected CollisionReactBehaviour(Group group, CollisionDetector collisionDetector)
		{
			Group = group;
			_collisionDetector = collisionDetector;

			_collisionDetector.OnObjectDetected += OnObjectDetected;
			_collisionDetector.OnObjectUndetected += OnObjectUndetected;
			_collisionDetector.OnGroupCollide += OnGroupCollide;
		}

		/// <summary>
		/// Must be called once the behaviour is no longer needed, otherwise the detector keeps
		/// invoking it; overrides need to call base for the same reason.
		/// </summary>
		public virtual void Dispose()
		{
			_collisionDetector.OnObjectDetected -= OnObjectDetected;
			_collisionDetector.OnObjectUndetected -= OnObjectUndetected;
			_collisionDetector.OnGroupCollide -= OnGroupCollide;
		}
		
		protected abstract void OnObjectDetected(ExtendedMonoBehavior obj);
		protected abstract void OnObjectUndetected(ExtendedMonoBehavior obj);
		protected abstract void OnGroupCollide(Group group);
		
	}
}
