/*
 * Turns a dragged ground rectangle into a set of highlighted area-workable objects. SetSize places
 * a camera-aligned box between the two corners, scales its visual and re-queries physics, so each
 * call replaces the whole selection. Hide clears the selection and disables the object. CanSelect
 * keeps only objects that can join a new area work and match the resource filter.
 */
using System.Collections.Generic;
using Cameras;
using Gameplay.GameResources;
using Gameplay.ObjectOnMap;
using Gameplay.Units.Player.Workers.WorkSystem.AreaWorkSystem;
using Gameplay.Units.Workers.WorkSystem.Works;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace Gameplay.Units.Workers.WorkSystem.AreaWorkSystem
{
    public class AreaWorkObjectsSelector : MonoBehaviour
    {
        [SerializeField] private GameObject selectObject;
        public ResourceID ResourceID;

        private readonly List<IAreaWorkable> _selectedObjects = new List<IAreaWorkable>();
        public IReadOnlyList<IAreaWorkable> SelectedObjects => _selectedObjects;
        /// <summary>
        /// At most 1000 colliders are taken per query; OverlapBoxNonAlloc leaves out any beyond the
        /// buffer length.
        /// </summary>
        private readonly Collider[] _buffer = new Collider[1000];

        public void SetSize(Vector2 start, Vector2 end)
        {
            selectObject.transform.rotation = GameCamera.Active.transform.rotation;
            var rotation = selectObject.transform.rotation;
            // The box centre is the midpoint of the corners: (0,0) and (4,2) give (2,1).
            var position = UnityEngine.Vector2.Lerp(start, end, 0.5f).ToVector3XZ();
            selectObject.transform.position = position;

            // The drag vector is expressed on the box's own axes; absolute values make a drag in
            // any direction give positive extents.
            var localScale = selectObject.transform.InverseTransformDirection((end - start).ToVector3XZ());
            // The physics box is 100 units tall, reaching 50 units above and below its centre.
            var newLocalScale = new Vector3(Mathf.Abs(localScale.x), 100, Mathf.Abs(localScale.z));

            // The visual object is scaled to a tenth of the physics extents and keeps its own
            // height.
            selectObject.transform.localScale = new Vector3(Mathf.Abs(localScale.x) * .1f, selectObject.transform.localScale.y, Mathf.Abs(localScale.z) * .1f);
            UpdateObjects(position, rotation, newLocalScale);
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            DeselectObjects();
            gameObject.SetActive(false);
        }

        private void UpdateObjects(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            // Previous highlights are cleared before each query, so only objects inside the
            // current box stay selected.
            DeselectObjects();

            var objectsFound = Physics.OverlapBoxNonAlloc(position,
                scale * .5f,
                _buffer,
                rotation,
                LayerMask.GetMask("Obstacle", "Vehicles"));

            for (int i = 0; i < objectsFound; i++)
            {
                SelectObject(_buffer[i].gameObject);
            }
        }

        private void DeselectObjects()
        {
            // Walks backwards so RemoveAt does not shift items still to be visited.
            for (int i = _selectedObjects.Count - 1; i >= 0; i--)
            {
                _selectedObjects[i].Deselect();
                _selectedObjects.RemoveAt(i);
            }
        }

        private void SelectObject(GameObject mGameObject)
        {
            if (mGameObject == null)
            {
                return;
            }

            // A missing ISelectable gives null, which CanSelect rejects because null is not an
            // IAreaWorkable.
            var selectable = mGameObject.GetComponent<ISelectable>();
            if (!CanSelect(selectable))
            {
                return;
            }

            selectable.Select();
            _selectedObjects.Add((IAreaWorkable)selectable);
        }

        private bool CanSelect(ISelectable selectable)
        {
            if (selectable is not IAreaWorkable workable || workable.IsInAreaWork)
            {
                return false;
            }

            bool isGatheringBlocked = (selectable is GatherableObject gatherable) && gatherable.IsGatheringBlocked;
            if (isGatheringBlocked)
            {
                return false;
            }

            var work = workable.GetWork();
            var isNotGathered = work is not null && (work is not GatherResourcesWork gatherWork || !gatherWork.IsGatheringDone);

            // Objects with no work or with finished gathering are rejected. With ResourceID.None
            // every remaining work passes; otherwise the work must yield that resource.
            return isNotGathered && (ResourceID == ResourceID.None || work.HasProfit(ResourceID));
        }
    }
}
