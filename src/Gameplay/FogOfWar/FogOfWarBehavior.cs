/*
 * Lifts the fog of war around its object each frame while detection is on. The radius eases toward
 * a target set by SetRadius. Groups from the GroupsController that come within the radius join the
 * seen set and get GetOutOfFog. Seen groups that die or move out get HideInFog with this observer.
 * DeactivateDetection, Destroy and OnDestroy hand every seen group back to the fog.
 */
using System;
using System.Collections.Generic;
using Gameplay.Units;
using Gameplay.Units.Enemy;
using Gameplay.Units.Interfaces;
using UnityEngine;
using Zenject;

namespace Gameplay.FogOfWar
{
    /// <summary>
    /// An observer that lifts the fog of war around its object: groups of other fractions within
    /// its radius are shown while it sees them and hidden again when no observer does.
    /// </summary>
    public class FogOfWarBehavior : MonoBehaviour
    {
        [SerializeField] private float radius = 10f;
        [SerializeField] private float radiusChangeSpeed = 5f;

        /// <summary>
        /// Groups this observer has uncovered; each got one GetOutOfFog from it and gets one
        /// HideInFog when it leaves.
        /// </summary>
        private readonly HashSet<IGroup> _seen = new HashSet<IGroup>();
        /// <summary>
        /// Scratch list so lost groups are removed after the set has been iterated, since the set
        /// cannot change during a foreach.
        /// </summary>
        private readonly List<IGroup> _lost = new List<IGroup>();
        private GroupsController _groupsController;
        private float _targetRadius;
        private bool _detecting;

        /// <summary>
        /// Raised when a group comes into sight.
        /// </summary>
        public event Action<IGroup> OnGroupUncovered;

        public float Radius => radius;

        [Inject]
        private void Construct(GroupsController groupsController)
        {
            _groupsController = groupsController;
        }

        private void Awake()
        {
            _targetRadius = radius;
        }

        public void SetRadius(float newRadius, bool immediately = false)
        {
            // Negative targets clamp to zero; without immediately, Update moves the radius toward
            // the target.
            _targetRadius = Mathf.Max(0f, newRadius);
            if (immediately)
            {
                radius = _targetRadius;
            }
        }

        public void EnableDetection()
        {
            _detecting = true;
        }

        /// <summary>
        /// Stops seeing: every group this observer saw is given back to the fog.
        /// </summary>
        public void DeactivateDetection()
        {
            _detecting = false;
            foreach (IGroup group in _seen)
            {
                group.FogOfWarHandler?.HideInFog(this);
            }

            _seen.Clear();
        }

        public void Destroy()
        {
            DeactivateDetection();
            Destroy(this);
        }

        private void Update()
        {
            float step = radiusChangeSpeed * Time.deltaTime;
            // Moves the radius by at most radiusChangeSpeed per second and snaps once within one
            // step: at speed 5 and 0.1 s frames, going from 10 to 4 gives 9.5, 9, ..., 4.5, then
            // exactly 4.
            radius = Mathf.Abs(_targetRadius - radius) <= step ? _targetRadius : radius + Mathf.Sign(_targetRadius - radius) * step;
            // The radius keeps easing even while detection is off.
            if (!_detecting || _groupsController == null)
            {
                return;
            }

            Vector3 position = transform.position;
            float sqrRadius = radius * radius;

            _lost.Clear();
            foreach (IGroup group in _seen)
            {
                if (!IsAlive(group) || (group.Position - position).sqrMagnitude > sqrRadius)
                {
                    _lost.Add(group);
                }
            }

            foreach (IGroup group in _lost)
            {
                _seen.Remove(group);
                group.FogOfWarHandler?.HideInFog(this);
            }

            IReadOnlyList<Group> groups = _groupsController.Groups;
            for (int i = 0; i < groups.Count; i++)
            {
                Group group = groups[i];
                if (!IsAlive(group) || _seen.Contains(group) || (group.Position - position).sqrMagnitude > sqrRadius)
                {
                    continue;
                }

                _seen.Add(group);
                group.FogOfWarHandler?.GetOutOfFog(this);
                OnGroupUncovered?.Invoke(group);
            }
        }

        private static bool IsAlive(IGroup group)
        {
            // A destroyed Unity object equals null only through its own operator, so the cast lets
            // a destroyed group count as dead.
            return group != null && (!(group is UnityEngine.Object unityObject) || unityObject);
        }

        private void OnDestroy()
        {
            DeactivateDetection();
        }
    }
}
