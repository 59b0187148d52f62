/*
 * Serializable inspector pair of a MeshFilter and the Mesh to assign to it, exposed read-only.
 */
using System;

namespace Gameplay.Rebuilding
{
	using JetBrains.Annotations;
	using UnityEngine;

	[Serializable]
	public class MeshRendererPair
	{
		[SerializeField] 
		private MeshFilter filter;
		[SerializeField]
		private Mesh meshToSet;

		public MeshFilter Filter => filter;
		public Mesh Mesh => meshToSet;
	}
}
