/*
 * Pools tooltip instances per tooltip type id and routes show and hide requests from triggers to
 * those instances. Init must run first. It initializes every TooltipTriggerUI in the scene,
 * including inactive ones, and destroys earlier instances. It then instantiates tooltipsCapacity
 * copies of each type's prefab whose app state is Global or matches the given state. Show and Hide
 * choose an instance by invoker id. The permanent tooltip reference is reset by Init and toggled
 * by TooltipUI around other tooltips.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace UI.Tooltips
{
    public class TooltipManager : MonoBehaviourSingleton<TooltipManager>
    {
        /// <summary>
        /// Pairs a pooled tooltip with the id of its current user; construction hides the instance
        /// without logging.
        /// </summary>
        private class ToolTipObject
        {
            private TooltipUI tooltipUI;
            public TooltipUI TooltipUI => tooltipUI;

            /// <summary>
            /// Defaults to 0, the same value as the default invoker id in Show and Hide.
            /// </summary>
            public int invokerId;

            public ToolTipObject(GameObject gameObject)
            {
                gameObject.TryGetComponent(out tooltipUI);
                tooltipUI.Hide(false);
            }
        }

        public CanvasScaler canvasScaler;

        [SerializeField]
        private TooltipTypesContainer tooltipTypesContainer;

        /// <summary>
        /// Instances created per type; with 1, every invoker of a type shares one tooltip.
        /// </summary>
        private int tooltipsCapacity = 1;

        private Dictionary<string, List<ToolTipObject>> allTypeTooltips = new Dictionary<string, List<ToolTipObject>>();

        private TooltipUI _permanentTooltip;
        public TooltipUI PermanentTooltip
        {
            get => _permanentTooltip;
            set => _permanentTooltip = value;
        }

        public void Init(AppStatesToShowTooltip appStatesToShowTooltip)
        {
            foreach (TooltipTriggerUI trigger in SceneComponentsFinder.GetObjectsWithComponent<TooltipTriggerUI>(true))
            {
                trigger.Init();
            }

            // Children of this transform are the instances from the previous Init; they are
            // destroyed before the pool is rebuilt.
            if (allTypeTooltips.Count > 0)
            {
                ObjectsDestroyer.DestroyChildren(transform);
            }

            allTypeTooltips = new Dictionary<string, List<ToolTipObject>>();
            int length = tooltipTypesContainer.Count;

            for (int i = 0; i < length; i++)
            {
                TooltipType tooltipType = tooltipTypesContainer.GetByIndex(i);

                if (tooltipType.AppStateToShowTooltip == AppStatesToShowTooltip.Global
                || tooltipType.AppStateToShowTooltip == appStatesToShowTooltip)
                {
                    GameObject prefab = tooltipType.Prefab;
                    List<ToolTipObject> tooltips = new List<ToolTipObject>();
                    for (int j = 0; j < tooltipsCapacity; j++)
                    {
                        tooltips.Add(new ToolTipObject(Instantiate(prefab, transform)));
                    }
                    // Dictionary.Add throws if two matching tooltip types share an Id.
                    allTypeTooltips.Add(tooltipType.Id, tooltips);
                }
            }
            _permanentTooltip = null;
        }

        public void HideAll()
        {
            foreach (KeyValuePair<string, List<ToolTipObject>> kvp in allTypeTooltips)
            {
                foreach (ToolTipObject tooltipObject in kvp.Value)
                {
                    tooltipObject.TooltipUI.Hide(false);
                }
            }
        }

        /// <summary>
        /// Requests for unknown types are ignored. An instance already owned by this invoker id is
        /// reused. With the default single instance, a request from a different id takes it over:
        /// one used by invoker 7 is reassigned when invoker 9 asks.
        /// </summary>
        internal void Show(string tooltipType, string uiElementID, EToolTipCursorAnchor tooltipAnchor, int invokderObjId = 0)
        {
            if (!allTypeTooltips.ContainsKey(tooltipType))
            {
                return;
            }
            TooltipUI tooltip = null;
            foreach (ToolTipObject tooltipObject in allTypeTooltips[tooltipType])
            {
                if (tooltipObject.invokerId == invokderObjId)
                {
                    tooltip = tooltipObject.TooltipUI;
                    break;
                }
                if (tooltip == null)
                {
                    tooltipObject.invokerId = invokderObjId;
                    tooltip = tooltipObject.TooltipUI;
                }
            }
            tooltip.Show(uiElementID, tooltipAnchor);
        }

        /// <summary>
        /// Hides only the first instance owned by this invoker id, with logging; an invoker whose
        /// instance was taken over hides nothing.
        /// </summary>
        internal void Hide(string tooltipType, string uiElementID, int invokderObjId = 0)
        {
            if (!allTypeTooltips.ContainsKey(tooltipType))
            {
                return;
            }
            foreach (ToolTipObject tooltipObject in allTypeTooltips[tooltipType])
            {
                if (tooltipObject.invokerId == invokderObjId)
                {
                    tooltipObject.TooltipUI.Hide();
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the first pooled instance assignable to T in dictionary order, or null if Init
        /// created none.
        /// </summary>
        public T GetTooltipByType<T>() where T : TooltipUI
        {
            foreach (KeyValuePair<string, List<ToolTipObject>> kvp in allTypeTooltips)
            {
                foreach (ToolTipObject tooltipObject in kvp.Value)
                {
                    if (tooltipObject.TooltipUI is T t)
                    {
                        return t;
                    }
                }
            }
            return null;
        }
    }
}
