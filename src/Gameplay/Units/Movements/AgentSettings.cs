/*
 * An asset created in the Unity editor that holds tuning values for a moving agent. It covers the
 * agent's body radius, avoidance and stopping, a neighbour limit, steering forces, when and how to
 * turn back, boid weights and wall-avoidance feelers.
 */
using UnityEngine;

namespace Gameplay.Units.Movements
{
	/// <summary>
	/// The Create menu path and default file name under which designers add this asset in the
	/// editor.
	/// </summary>
	[CreateAssetMenu(menuName = "SELROZO/Movement/AgentSettings", fileName = "AgentSettings")]
	
	public class AgentSettings: ScriptableObject
	{
		public float Radius;

		/// <summary>
		/// This is a fraction of Radius, not a distance, and the inspector limits it to 0..1.
		/// </summary>
		[SerializeField, Range(0.0f, 1f)]
		private float _avoidRadius;

		/// <summary>
		/// The avoidance distance derived from the body radius. For example, Radius 2 with
		/// _avoidRadius 0.5 gives 1, so it never exceeds Radius while the slider stays within
		/// range.
		/// </summary>
		public float AvoidRadius => Radius * _avoidRadius;
		
		public float StoppingDistance;
		
		[Range(0.0f, 1f)]
		public float MinStoppingForce;
		
		
		[Header("Agent Settings")]
		public int MaxNeighbours = 10;
		
		[Header("Steering")]
		public float MaxSteeringForce = 1f;
		public float MaxQueueRadius = 1f;
		public float MaxQueueAhead = 1f;
		public float MaxAvoidForce = 2f;

		//stop and turn back
		public float TurnBackMaxSpeedInKph = 20f;
		public float TurnBackDistance = 7f;
		public float TurnBackTime = 4f;
		public float TurnBackAngleThreshold = 10f;
		public bool TurnBackLikeVehicle;
		
		[Header("Boids")] 
		public float AlignmentWight = 1f;
		public float CohesionWeight = 1f;
		public float SeparationWeight = 1f;
		
		[Header("Wall Avoidance")]
		public float AvoidWallFeelerScale = 1f;
		public float AvoidWallFellerSpread = 1f;
		public float AvoidWallsWeight = 1f;
		
	}
}
