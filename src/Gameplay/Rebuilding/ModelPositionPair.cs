/*
 * Serializable inspector pair of a Transform and the local position to give it, exposed read-only
 * through properties.
 */
using System;

namespace Gameplay.Rebuilding
{
	using JetBrains.Annotations;
	using UnityEngine;

	[Serializable]
	public class ModelPositionPair
	{
		[SerializeField] 
		private Transform meshTransform;
		[SerializeField]
		private Vector3 localPosition;

		public Transform MeshTransform => meshTransform;
		public Vector3 LocalPosition => localPosition;
	}
}
