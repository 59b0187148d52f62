using System;
using GameInput;
using UI.MapIcons;
using UnityEngine;
using UnityEngine.Rendering;

namespace Gameplay.Core.Icons
{
    /// <summary>
    /// An icon that faces the camera and, while it may, joins a stack of icons so that icons at one
    /// place line up instead of overlapping.
    /// </summary>
    public class Billboard : MonoBehaviour, IComparable<Billboard>
    {
        [SerializeField] private BillboardStackSettings stackSettings;
        [SerializeField] private ClickableMonoBehaviour clickable;
        [SerializeField] private SortingGroup sortingGroup;
        [SerializeField] private float sizeMultiplier = 1f;
        [SerializeField] private bool stackable = true;
        [SerializeField] public ResourceIcon _relatedResourceIcon;

        private BillboardsStack _targetStack;
        private BillboardsStack _currentStack;
        private bool _forced;
        private Vector3 _localPosition;

        /// <summary>
        /// Asked each frame while a stack is set; any false answer keeps the icon out of it.
        /// </summary>
        public event Func<bool> ShouldBeStacked;

        public BillboardStackSettings StackSettings => stackSettings;
        public ClickableMonoBehaviour Clickable => clickable;
        public SortingGroup SortingGroup => sortingGroup;
        public float SizeMultiplier => sizeMultiplier;
        public bool IsHovered => clickable != null && clickable.IsHovered;

        public bool Stackable
        {
            get => stackable;
            set => stackable = value;
        }

        private void Awake()
        {
            _localPosition = transform.localPosition;
            if (clickable == null)
            {
                clickable = GetComponentInParent<ClickableMonoBehaviour>();
            }

            if (_relatedResourceIcon == null)
            {
                _relatedResourceIcon = GetComponentInParent<ResourceIcon>();
            }
        }

        /// <summary>
        /// Sets the stack to join, or null to leave; forced ignores Stackable.
        /// </summary>
        public void SetStack(BillboardsStack stack, bool force = false)
        {
            _targetStack = stack;
            _forced = force;
            UpdateStacking();
        }

        /// <summary>
        /// Turns the icon to face the camera now.
        /// </summary>
        public void Refresh()
        {
            Camera camera = Camera.main;
            if (camera != null)
            {
                transform.rotation = camera.transform.rotation;
            }
        }

        public int CompareTo(Billboard other)
        {
            if (other == null)
            {
                return -1;
            }

            int order = (stackSettings != null ? stackSettings.Order : 0) - (other.stackSettings != null ? other.stackSettings.Order : 0);
            return order != 0 ? order : GetInstanceID().CompareTo(other.GetInstanceID());
        }

        private void LateUpdate()
        {
            UpdateStacking();
            Refresh();
        }

        private void OnDisable()
        {
            Leave();
        }

        private void UpdateStacking()
        {
            bool join = _targetStack != null && stackSettings != null && (stackable || _forced) && AllowsStacking();
            if (join && _currentStack != _targetStack)
            {
                Leave();
                _currentStack = _targetStack;
                _currentStack.Add(this);
            }
            else if (!join)
            {
                Leave();
            }
        }

        private bool AllowsStacking()
        {
            if (ShouldBeStacked == null)
            {
                return true;
            }

            foreach (Func<bool> check in ShouldBeStacked.GetInvocationList())
            {
                if (!check())
                {
                    return false;
                }
            }

            return true;
        }

        private void Leave()
        {
            if (_currentStack == null)
            {
                return;
            }

            _currentStack.Remove(this);
            _currentStack = null;
            // The stack moved the icon; it goes back over its owner.
            transform.localPosition = _localPosition;
        }
    }
}
