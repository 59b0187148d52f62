/*
 * Builds one group of stock readouts: a representative element showing a combined crate total, and
 * one ResourceUi per resource that stays hidden until the pointer hovers over the group.
 * InitializeResourceUIGroup stores the stockroom controller, picks the resources that feed the
 * representative, creates the items, sets tooltip, icon and alignment, and subscribes
 * UpdateResources to the container's resource updates. Every amount shown passes through
 * ParseCratesValue before display. OnDestroy removes the subscription that initialization added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Data.Resorces;
using DG.Tweening;
using Game;
using TMPro;
using UI.Tooltips;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utilities.Extensions;
using Zenject;

public class ResourcePanelGroupController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private ResourceUi resourceUiPrefab;

    [SerializeField]
    private Transform resourcesContainer;

    [SerializeField]
    protected ResourceGroupRepresentative representative;

    [SerializeField]
    private Transform bottomLine;

    [SerializeField]
    private Transform groupNameContainer;

    [SerializeField]
    private RectTransform groupParent;

    /// <summary>
    /// Amounts at or above this value are rounded up to whole numbers; smaller amounts may keep a
    /// fraction.
    /// </summary>
    [SerializeField]
    protected float sumRoundTresholdValue = 10f;

    protected List<ResourceUi> _resourceUis;

    protected StockroomsController _stockroomsController;

    protected FoodConsumingConfig _foodConsumingConfig;

    protected string _tooltipText;
    private List<TooltipTriggerUI> tooltipTriggersUI;

    /// <summary>
    /// Resources whose crate counts are summed into the representative's total.
    /// </summary>
    private ResourceData[] _representativeResources;

    private TextMeshProUGUI _groupNameText;

    private VerticalLayoutGroup _verticalLayoutGroup;

    public event Action Shown;

    public event Action Hidden;

    public virtual void InitializeResourceUIGroup(ResourcePanelData.ResourcePanelGroup resourceGroup, StockroomsController stockroomsController, FoodConsumingConfig foodConsumingConfig)
    {
        _stockroomsController = stockroomsController;
        _foodConsumingConfig = foodConsumingConfig;
        // With UseRepresentativeResources set, a dedicated subset feeds the total; otherwise every
        // resource in the group does.
        if (resourceGroup.UseRepresentativeResources)
        {
            _representativeResources = resourceGroup.RepresentativeResources;
        }
        else
        {
            _representativeResources = resourceGroup.Resources;
        }
        // The representative is initialized before UpdateResources, because that refresh writes
        // its amount.
        representative.Init(this);
        SetGroupName(resourceGroup.NameId);
        CreateResourcesUI(resourceGroup.Resources);
        InitTooltip(resourceGroup.ToolitpId);
        SetGroupIcon(resourceGroup.GroupIcon);
        _stockroomsController.Container.OnResourcesUpdated += UpdateResources;
        // Refreshes once at once, so the values are current before the first update event arrives.
        UpdateResources();
        // The layout group is fetched here, just before SetAlignment, which writes to it.
        _verticalLayoutGroup = groupParent.GetComponent<VerticalLayoutGroup>();
        SetAlignment(resourceGroup.Alignment);
    }

    protected virtual void SetGroupName(string name)
    {
        // Without an assigned container, _groupNameText stays null and the name is not written.
        if ((bool)groupNameContainer)
        {
            _groupNameText = groupNameContainer.GetComponentInChildren<TextMeshProUGUI>();
        }
        if (!(_groupNameText == null))
        {
            _groupNameText.text = Language.LEManager.Get(name);
        }
    }

    protected virtual void CreateResourcesUI(ResourceData[] groupResources)
    {
        _resourceUis = new List<ResourceUi>(groupResources.Length);
        // Loops to Capacity rather than Count, because Count is zero until each CreateResourceUI
        // call adds an item; Capacity equals the array length passed to the constructor.
        for (int i = 0; i < _resourceUis.Capacity; i++)
        {
            // Items go under resourcesContainer, or under this object's own transform when none is
            // assigned.
            CreateResourceUI(groupResources[i], (resourcesContainer == null) ? base.transform : resourcesContainer);
        }
    }

    protected virtual void UpdateResources()
    {
        foreach (ResourceUi resourceUi in _resourceUis)
        {
            float spaceLeft = _stockroomsController.GetSpaceLeft();
            float resourceQuantity = _stockroomsController.GetResourceQuantity(resourceUi.ResourceType);
            resourceUi.UpdateResourceAmount(ParseCratesValue(resourceQuantity), spaceLeft);
        }
        UpdateRepresentativeResources();
    }

    /// <summary>
    /// With the threshold at 10, 12.3 becomes 13; below it, a value is cast to int only when
    /// IsIntValue holds, so 4.5 is returned unchanged.
    /// </summary>
    protected virtual float ParseCratesValue(float cratesValue)
    {
        if (cratesValue >= sumRoundTresholdValue)
        {
            cratesValue = Mathf.CeilToInt(cratesValue);
        }
        else if (cratesValue.IsIntValue())
        {
            cratesValue = (int)cratesValue;
        }
        return cratesValue;
    }

    protected virtual void UpdateRepresentativeResources()
    {
        representative.UpdateResourceAmount(ParseCratesValue(GetRepresentativeCratesCount()), GetRepresentativeStockSpaceLeft());
    }

    /// <summary>
    /// Adds the crate count of each representative resource; for example, 3 and 2.5 give 5.5, which
    /// ParseCratesValue then keeps as 5.5.
    /// </summary>
    protected float GetRepresentativeCratesCount()
    {
        return _representativeResources.Sum((ResourceData r) => _stockroomsController.GetResourceCratesCount(r.ResourceType));
    }

    protected float GetRepresentativeStockSpaceLeft()
    {
        return _representativeResources.Sum((ResourceData r) => _stockroomsController.GetSpaceLeft());
    }

    protected virtual void InitTooltip(string tooltipId)
    {
        _tooltipText = Language.LEManager.Get(tooltipId);
        SetGroupTooltip(_tooltipText);
    }

    protected virtual void SetGroupTooltip(string text)
    {
        representative.SetGroupTooltip(text);
    }

    private void SetGroupIcon(Sprite icon)
    {
        representative.SetIconSprite(icon);
    }

    /// <summary>
    /// Any alignment not matched below leaves childAlignment as the prefab set it.
    /// </summary>
    private void SetAlignment(ResourcePanelData.Alignment alignment)
    {
        switch (alignment)
        {
            case ResourcePanelData.Alignment.Right:
                _verticalLayoutGroup.childAlignment = TextAnchor.UpperRight;
                break;
            case ResourcePanelData.Alignment.Left:
                _verticalLayoutGroup.childAlignment = TextAnchor.UpperLeft;
                break;
            case ResourcePanelData.Alignment.Center:
                _verticalLayoutGroup.childAlignment = TextAnchor.UpperCenter;
                break;
        }
    }

    private void CreateResourceUI(ResourceData resourceData, Transform parent)
    {
        // Each item starts hidden and is added to _resourceUis, so later updates and hover
        // show/hide reach it.
        ResourceUi resourceUi = UnityEngine.Object.Instantiate(resourceUiPrefab, parent);
        resourceUi.Init(resourceData, ParseCratesValue(_stockroomsController.GetResourceCratesCount(resourceData.ResourceType)), _stockroomsController.GetSpaceLeft());
        resourceUi.Hide();
        _resourceUis.Add(resourceUi);
    }

    private void ShowGroup()
    {
        // Shown is raised before the name and items are activated; HideGroup raises Hidden in the
        // same order.
        this.Shown?.Invoke();
        groupNameContainer.gameObject.SetActive(value: true);
        for (int i = 0; i < _resourceUis.Count; i++)
        {
            _resourceUis[i].Show();
        }
    }

    private void HideGroup()
    {
        this.Hidden?.Invoke();
        groupNameContainer.gameObject.SetActive(value: false);
        for (int i = 0; i < _resourceUis.Count; i++)
        {
            _resourceUis[i].Hide();
        }
    }

    /// <summary>
    /// Hovering the group reveals the name and per-resource items, and leaving hides them again.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        ShowGroup();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        HideGroup();
    }

    protected virtual void OnDestroy()
    {
        _stockroomsController.Container.OnResourcesUpdated -= UpdateResources;
    }
}
