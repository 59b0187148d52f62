/*
 * Base for cursors that act on the game world. It raises select and deselect events and runs the
 * public OnReleaseSecondary delegate on a secondary release. It finds what lies under the mouse by
 * raycasting from the active game camera into a reused hit buffer, then picks the clickable with
 * the best priority and distance. It holds back input whenever the pointer is over a UI element.
 */
using Cameras;
using Gameplay.Buildings;

namespace GameInput
{
    using Interfaces;
    using UnityEngine;
    using UnityEngine.EventSystems;

    public abstract class GameCursor : ICursor
    {
        public event System.Action OnSelect;
        public event System.Action OnDeselect;

        /// <summary>
        /// A plain delegate field rather than an event, so CursorsManager can invoke it directly
        /// during drags and any code can assign or replace it.
        /// </summary>
        public System.Action OnReleaseSecondary;
        
        /// <summary>
        /// Physics.RaycastNonAlloc stores at most this many hits, so any hits beyond 20 are
        /// dropped. The stored hits are not sorted by distance.
        /// </summary>
        private readonly int raycastHitsCapacity = 20;
        
        protected readonly float HoldTimeForClick = 0.16f; 

        protected RaycastHit[] raycastHits;

        public GameCursor()
        {
            raycastHits = new RaycastHit[raycastHitsCapacity];
        }

        public virtual void OnDrawGizmo()
        {
        }

        public virtual void OnSelected()
        {
            OnSelect?.Invoke();
        }

        public virtual void OnDeselected(ICursor newCursor)
        {
            OnDeselect?.Invoke();
        }

        public virtual void OnUpdate()
        {
        }

        public virtual void OnPressedPrimary()
        {
        }

        public virtual void OnHoldPrimary(float holdTime)
        {
        }

        public virtual void OnReleasedPrimary(float holdTime)
        {
        }

        public virtual void OnPressedSecondary()
        {
        }

        public virtual void OnHoldSecondary()
        {
        }

        public virtual void OnReleasedSecondary(float holdTime)
        {
            OnReleaseSecondary?.Invoke();
        }

        public static Vector3 GetWorldMousePosition()
        {
            return GameCamera.Active.ScreenToWorldPosition(Input.mousePosition);
        }

        /// <summary>
        /// Each read casts a new ray and overwrites raycastHits, so the count it returns matches
        /// the buffer only until the next cast.
        /// </summary>
        protected int GetHitsCountUnderPoint => Physics.RaycastNonAlloc(GameCamera.Active.UnityCamera.ScreenPointToRay(Input.mousePosition), raycastHits);

        public T GetClickableTypeUnderPoint<T>() where T : class, IClickable
        {
            T clickableObject = null;
            IClickable clickable = ClosestClickableObject(GetHitsCountUnderPoint);
            if (clickable != null)
            {
                clickableObject = clickable as T;
            }

            return clickableObject;
        }

        public bool HaveObjectUnderPoint()
        {
            return GetClickableObjectUnderPoint != null;
        }
        
        protected IClickable GetClickableObjectUnderPoint => ClosestClickableObject(GetHitsCountUnderPoint);

        protected IClickable ClosestClickableObject(int hits)
        {
            IClickable clickable = null;
            IClickable closestClickableObject = null;

            float minimalDistance = float.MaxValue;

            for (int i = 0; i < hits; i++)
            {
                raycastHits[i].transform.TryGetComponent(out clickable);

                if (clickable != null)
                {
                    float distance = Vector3.Distance(GameCamera.Active.UnityCamera.transform.position, raycastHits[i].point);
                    // Priority outweighs distance. A clickable of priority 10 at 50 units scores
                    // 50, while one of priority 9 at 5 units scores 1,000,005, so the first wins;
                    // within one priority the nearer hit wins.
                    distance += (10 - clickable.ClickPriority)*1000000;
                    if (distance < minimalDistance)
                    {
                        closestClickableObject = clickable;
                        minimalDistance = distance;
                    }
                }
            }

            return closestClickableObject;
        }

        /// <summary>
        /// Scans the hits already in the buffer, so call it right after a cast. It returns the
        /// first Building in buffer order, not the nearest.
        /// </summary>
        protected Building GetBuildingUnderCursor(int hits)
        {
            for (int i = 0; i < hits; i++)
            {
                raycastHits[i].transform.TryGetComponent(out Building building);
                if (building)
                {
                    return building;
                }
            }

            return null;
        }

        public static bool IsCursorOverGameObject
        {
            // False when there is no EventSystem, so input is never held back in scenes without
            // one.
            get { return EventSystem.current && EventSystem.current.IsPointerOverGameObject(); }
        }

        public virtual bool StopUpdateOverUI()
        {
            return IsCursorOverGameObject;
        }
    }
}
