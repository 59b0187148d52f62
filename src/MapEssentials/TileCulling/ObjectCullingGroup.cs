/*
 * Holds one spatial cell's culling objects in an active list and an inactive list. The cell's
 * state is moved toward a target set by SetState. A single coroutine drains the list that
 * disagrees with the target, in batches per frame. Up to maxActivatePerFrame objects are shown per
 * frame, but only maxDeactivatePerFrame are hidden. For example, 70 pending activations finish
 * over three frames: 30, 30 and 10. The loop re-reads _active each frame, so flipping the state
 * mid-run redirects the running coroutine instead of starting another. SetSize gives the cell its
 * rect around the current XZ position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MapOperator.Runtime.Utils.Collections;
using MapOperator.Runtime.Utils.Extensions;
using RBush;
using UnityEngine;

namespace MapEssentials.TileCulling
{
    public partial class ObjectCullingGroup : MonoBehaviour, IBoundingBoxUser, ISpatialData
    {
        /// <summary>
        /// Factor from cell size to culling-sphere radius; a size of 100 gives radius 80.
        /// </summary>
        public const float SizeToRadius = 0.8f;
        public int maxActivatePerFrame = 30;
        public int maxDeactivatePerFrame = 3;

        private readonly List<CullingObject> _activeObjects = new List<CullingObject>();
        private readonly List<CullingObject> _inactiveObjects = new List<CullingObject>();
        private Rect _rect;
        public Rect AABB => _rect;
        private bool _active;
        private Coroutine _updateRoutine;

        public void SetSize(float size)
        {
            var position = transform.position;
            _rect = RectExtensions.FromPosition(position.ToVector2XZ(), size);
        }

        private void OnDrawGizmosSelected()
        {
            AABB.DrawRect();
            Gizmos.DrawWireSphere(transform.position, _rect.width * SizeToRadius);
        }

        /// <summary>
        /// An object already in either list is ignored. Reparenting keeps world placement. An
        /// object that is already active is counted as shown by this group straight away.
        /// </summary>
        public void AddObject(CullingObject cullingObject, bool changeParent = true)
        {
            if (_activeObjects.Contains(cullingObject) || _inactiveObjects.Contains(cullingObject))
            {
                return;
            }

            if (changeParent)
            {
                cullingObject.GameObject.transform.SetParent(transform, true);
            }

            if (cullingObject.GameObject.activeSelf)
            {
                _activeObjects.Add(cullingObject);
                cullingObject.SetActive(true);
            }
            else
            {
                _inactiveObjects.Add(cullingObject);
            }
        }

        public void SetState(bool active)
        {
            _active = active;
            Refresh();
        }

        public void Refresh()
        {
            if (!NeedRefresh())
            {
                return;
            }

            // Only one update coroutine runs at a time; it clears this field itself when done.
            if (_updateRoutine == null)
            {
                _updateRoutine = StartCoroutine(UpdateObjectsState());
            }
        }

        private bool NeedRefresh() =>
            _active ? _inactiveObjects.Count > 0 : _activeObjects.Count > 0;

        private IEnumerator UpdateObjectsState()
        {
            while (_active ? _inactiveObjects.Count > 0 : _activeObjects.Count > 0)
            {
                int count;

                if (!_active)
                {
                    count = maxDeactivatePerFrame < _activeObjects.Count ? maxDeactivatePerFrame : _activeObjects.Count;
                }
                else
                {
                    count = maxActivatePerFrame < _inactiveObjects.Count ? maxActivatePerFrame : _inactiveObjects.Count;
                }

                for (var i = 0; i < count; i++)
                {
                    if (_active)
                    {
                        // Index 0 is always taken, because each call removes that entry and shifts
                        // the rest forward.
                        SetActive(_inactiveObjects[0], true, 0);
                    }
                    else
                    {
                        SetActive(_activeObjects[0], false, 0);
                    }
                }

                yield return null;
            }

            _updateRoutine = null;
        }

        private void SetActive(CullingObject obj, bool active, int index)
        {
            // An object whose GameObject was destroyed is dropped from its list instead of being
            // moved.
            if (obj.GameObject == null)
            {
                if (active)
                {
                    _inactiveObjects.RemoveAt(index);
                }
                else
                {
                    _activeObjects.RemoveAt(index);
                }

                return;
            }

            if (active)
            {
                obj.SetActive(true);
                _inactiveObjects.RemoveAt(index);
                _activeObjects.Add(obj);
            }
            else
            {
                obj.SetActive(false);
                _activeObjects.RemoveAt(index);
                _inactiveObjects.Add(obj);
            }
        }
    }
}
