/*
 * On each LateUpdate, casts rays across a horizontal arc centred on the object's yaw and turns the
 * results into debug output: a fan mesh with an outline, and instanced dot spheres. The sweep
 * fills three per-frame lists (arc end points, thinned hit points and mesh vertices), which are
 * cleared first and then read by CreateMesh and DrawSphereMeshes. Where neighbouring rays differ
 * in whether they hit, or in distance by more than edgeDstThreshold, FindEdge bisects the angle to
 * add vertices along the obstacle edge. All raycasts share one buffer and skip colliders listed in
 * ForceNonOverlap.
 */
using System.Collections.Generic;
using MapOperator.Runtime.Utils.Mesh;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;
using UnityEngine.Rendering;

namespace Gameplay.Units.LineOfSlight
{
	public class FieldOfViewVisualizer : MonoBehaviour
	{
		public float viewRadius;
		[Range(0, 360)] public float viewAngle;
		public LayerMask obstacleMask;

		[Range(0.01f, 1f)] public float meshResolution = 0.5f;
		public int edgeResolveIterations;
		public float edgeDstThreshold;
		public float maskCutawayDst = 0.1f;
		public MeshFilter viewMeshFilter;

		/// <summary>
		/// Colliders that GetClosestHitInfo ignores when it picks the nearest hit.
		/// </summary>
		public readonly List<Collider> ForceNonOverlap = new List<Collider>();

		[SerializeField] private bool _createMesh;
		[SerializeField] private bool _drawDots;
		[SerializeField] private Material _dotMaterial;
		[SerializeField] private Material _hitDotMaterial;
		[SerializeField] private LineRenderer _viewLine;
		[SerializeField] private Vector3 _scale;

		private readonly List<Vector3> _circlePoints = new List<Vector3>();
		private readonly List<Vector3> _hitPoints = new List<Vector3>();
		private readonly List<Vector3> _meshVertices = new List<Vector3>();

		private Mesh _sphereMesh;
		private Mesh _viewMesh;
		/// <summary>
		/// Holds up to ten hits per ray. RaycastNonAlloc fills at most this many and returns the
		/// count.
		/// </summary>
		private readonly RaycastHit[] _result = new RaycastHit[10];

		private void Start()
		{
			_viewMesh = new Mesh { name = "View Mesh" };
			viewMeshFilter.mesh = _viewMesh;
			_sphereMesh = MeshDraft.Sphere(1, 8, 8).ToMesh();
		}

		private void LateUpdate()
		{
			DrawFieldOfView();
		}

		private void DrawFieldOfView()
		{
			// Example: viewAngle 90 and meshResolution 0.5 give 45 steps of 2 degrees; the loop
			// then casts 46 rays, so both ends of the arc are covered.
			var stepCount = Mathf.RoundToInt(viewAngle * meshResolution);
			float stepAngleSize = viewAngle / stepCount;
			
			ClearCollections();

			var oldViewCast = new ViewCastInfo();
			for (var i = 0; i <= stepCount; i++)
			{
				// Angles are global degrees, starting half the arc to the left of the current yaw.
				var angle = transform.eulerAngles.y - viewAngle / 2 + stepAngleSize * i;
				var newDir = DirFromAngle(angle, true);
				var endPosition = transform.position + newDir * viewRadius;
				_circlePoints.Add(endPosition);
				var hitInfo = GetClosestHitInfo(transform.position, newDir);

				if (hitInfo == null)
				{
					// On a miss, the dot is dropped to the terrain height at the end of the arc.
					var lowerEndPos = transform.position + DirFromAngle(angle, true) * viewRadius;
					lowerEndPos.y = Terrain.activeTerrain.SampleHeight(lowerEndPos);
					AddHitPoint(lowerEndPos, stepAngleSize);
				}
				else
				{
					AddHitPoint(hitInfo.Value.point, stepAngleSize);
				}

				// FindMeshVertices casts its own ray aimed at the terrain, separate from the flat
				// ray above.
				if (_createMesh)
					oldViewCast = FindMeshVertices(angle, i, oldViewCast);
			}

			if (_createMesh)
				CreateMesh();

			if (_drawDots)
				DrawSphereMeshes();
		}

		/// <summary>
		/// Thins the dots: a hit is kept only if its horizontal distance from the last kept hit
		/// exceeds stepAngleSize. Example: with 2-degree steps, a hit 1.5 units from the previous
		/// one is dropped.
		/// </summary>
		private void AddHitPoint(Vector3 hit, float stepAngleSize)
		{
			if (_hitPoints.Count == 0 ||
			    (_hitPoints[^1] - hit).SetY(0f).magnitude > stepAngleSize)
				_hitPoints.Add(hit);
		}

		/// <summary>
		/// The first ray has no predecessor, so only its point is added. Each later ray first
		/// inserts up to two edge points, which keeps the vertices in sweep order for the fan.
		/// </summary>
		private ViewCastInfo FindMeshVertices(float angle, int i, ViewCastInfo oldViewCast)
		{
			var newViewCast = ViewCast(angle);
			if (i > 0)
			{
				var edgeDstThresholdExceeded = Mathf.Abs(oldViewCast.Dst - newViewCast.Dst) > edgeDstThreshold;
				// An edge exists when exactly one of the two rays hits, or when both hit at
				// distances differing by more than edgeDstThreshold.
				if (oldViewCast.Hit != newViewCast.Hit || (oldViewCast.Hit && edgeDstThresholdExceeded))
				{
					var edge = FindEdge(oldViewCast, newViewCast);
					// FindEdge leaves a side at Vector3.zero when bisection never moved that side,
					// so zero means there is no point to add.
					if (edge.PointA != Vector3.zero)
						_meshVertices.Add(edge.PointA);
					if (edge.PointB != Vector3.zero)
						_meshVertices.Add(edge.PointB);
				}
			}

			_meshVertices.Add(newViewCast.Point);
			oldViewCast = newViewCast;
			return oldViewCast;
		}

		private void ClearCollections()
		{
			_meshVertices.Clear();
			_hitPoints.Clear();
			_circlePoints.Clear();
		}

		private void DrawSphereMeshes()
		{
			// New matrix arrays are built every frame, and each point becomes one sphere at _scale
			// in its instanced draw.
			var matrices = new Matrix4x4[_circlePoints.Count];
			
			for (var i = 0; i < _circlePoints.Count; i++)
				matrices[i] = Matrix4x4.TRS(_circlePoints[i], Quaternion.identity, _scale);
				
			Graphics.DrawMeshInstanced(_sphereMesh, 0, _hitDotMaterial, matrices);

			var secondSet = new Matrix4x4[_hitPoints.Count];
			
			for (var i = 0; i < _hitPoints.Count; i++)
				secondSet[i] = Matrix4x4.TRS(_hitPoints[i], Quaternion.identity, _scale);

			Graphics.DrawMeshInstanced(_sphereMesh, 0, _dotMaterial, secondSet);
		}

		/// <summary>
		/// Builds a triangle fan in which vertex 0 is the local origin and each pair of consecutive
		/// sweep vertices forms a triangle with it. Example: 4 sweep vertices give 5 vertices and
		/// the triangles (0,1,2), (0,2,3) and (0,3,4).
		/// </summary>
		private void CreateMesh()
		{
			_viewLine.positionCount = _meshVertices.Count;
			var vertexCount = _meshVertices.Count + 1;
			var vertices = new Vector3[vertexCount];
			var triangles = new int[(vertexCount - 2) * 3];

			vertices[0] = Vector3.zero;
			for (var i = 0; i < vertexCount - 1; i++)
			{
				// Sweep points are in world space, so each is converted to local space and shifted
				// by maskCutawayDst along local forward.
				vertices[i + 1] = transform.InverseTransformPoint(_meshVertices[i]) + Vector3.forward * maskCutawayDst;
				_viewLine.SetPosition(i, _meshVertices[i]);
				if (i < vertexCount - 2)
				{
					triangles[i * 3] = 0;
					triangles[i * 3 + 1] = i + 1;
					triangles[i * 3 + 2] = i + 2;
				}
			}

			// The mesh is cleared first so the old triangles never index past the new, possibly
			// shorter, vertex array.
			_viewMesh.Clear();

			_viewMesh.vertices = vertices;
			_viewMesh.triangles = triangles;
			_viewMesh.RecalculateNormals();
		}

		/// <summary>
		/// Bisects between the two angles edgeResolveIterations times. A midpoint that matches
		/// minViewCast in hit state and stays within edgeDstThreshold of its distance moves the min
		/// side; any other midpoint moves the max side. Example: angles 10 and 12 with 3 iterations
		/// probe 11, then 10.5 or 11.5, and end within 0.25 degrees. With zero iterations, both
		/// points stay zero.
		/// </summary>
		private EdgeInfo FindEdge(ViewCastInfo minViewCast, ViewCastInfo maxViewCast)
		{
			var minAngle = minViewCast.Angle;
			var maxAngle = maxViewCast.Angle;
			var minPoint = Vector3.zero;
			var maxPoint = Vector3.zero;

			for (var i = 0; i < edgeResolveIterations; i++)
			{
				var angle = (minAngle + maxAngle) / 2;
				var newViewCast = ViewCast(angle);
				if (newViewCast.Hit == minViewCast.Hit &&
				    !(Mathf.Abs(minViewCast.Dst - newViewCast.Dst) > edgeDstThreshold))
				{
					minAngle = angle;
					minPoint = newViewCast.Point;
				}
				else
				{
					maxAngle = angle;
					maxPoint = newViewCast.Point;
				}
			}

			return new EdgeInfo(minPoint, maxPoint);
		}

		/// <summary>
		/// Unlike the flat sweep ray, this ray aims from the object at the terrain surface under
		/// the end of the arc, so it tilts with the ground. A miss reports that terrain point with
		/// distance viewRadius.
		/// </summary>
		private ViewCastInfo ViewCast(float globalAngle)
		{
			var dir = DirFromAngle(globalAngle, true);
			var pos = transform.position;
			var lowerEndPos = pos + dir * viewRadius;
			lowerEndPos.y = Terrain.activeTerrain.SampleHeight(lowerEndPos);
			var lowerDir = lowerEndPos - pos;
			
			var hit = GetClosestHitInfo(pos, lowerDir);

			if (hit is { } h)
				return new ViewCastInfo(true, h.point, h.distance, globalAngle);
			return new ViewCastInfo(false, lowerEndPos, viewRadius, globalAngle);
		}

		/// <summary>
		/// Returns the nearest hit whose collider is not in ForceNonOverlap, or null when there are
		/// no hits or every hit is excluded.
		/// </summary>
		private RaycastHit? GetClosestHitInfo(Vector3 position, Vector3 direction)
		{
			var hitsCount = Physics.RaycastNonAlloc(position, direction, _result, viewRadius, obstacleMask);
			var currentDistance = float.MaxValue;
			RaycastHit? result = null;

			for (var i = 0; i < hitsCount; i++)
			{
				if (!ForceNonOverlap.Contains(_result[i].collider) && currentDistance > _result[i].distance)
				{
					currentDistance = _result[i].distance;
					result = _result[i];
				}
			}

			return result;
		}

		/// <summary>
		/// Result of one terrain-aimed cast. Dst is the hit distance, or viewRadius on a miss, and
		/// Angle is in global degrees.
		/// </summary>
		private readonly struct ViewCastInfo
		{
			public readonly bool Hit;
			public readonly Vector3 Point;
			public readonly float Dst;
			public readonly float Angle;

			public ViewCastInfo(bool hit, Vector3 point, float dst, float angle)
			{
				Hit = hit;
				Point = point;
				Dst = dst;
				Angle = angle;
			}
		}

		private readonly struct EdgeInfo
		{
			public readonly Vector3 PointA;
			public readonly Vector3 PointB;

			public EdgeInfo(Vector3 pointA, Vector3 pointB)
			{
				PointA = pointA;
				PointB = pointB;
			}
		}

		/// <summary>
		/// Returns a unit vector in the XZ plane where 0 degrees points along +Z and 90 along +X,
		/// matching Unity's yaw. A local angle has the current yaw added first.
		/// </summary>
		private Vector3 DirFromAngle(float angleInDegrees, bool angleIsGlobal)
		{
			if (!angleIsGlobal)
				angleInDegrees += transform.eulerAngles.y;
			return new Vector3(Mathf.Sin(angleInDegrees * Mathf.Deg2Rad), 0,
				Mathf.Cos(angleInDegrees * Mathf.Deg2Rad));
		}
	}
}
