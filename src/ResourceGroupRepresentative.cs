/*
 * Resource-panel entry that stands for a whole group. Once Init binds it to a group controller, it
 * swaps to an alternate icon and a highlight background colour when the group is shown. When the
 * group is hidden, it restores the normal icon and the background colour captured in Init.
 * SetGroupTooltip sets both the tooltip trigger id and the tooltip text.
 */
using Gameplay.Units.FoodConsuming;
using Gameplay.Units.Workers.WorkSystem;
using UI.Tooltips;
using UITools;
using UnityEngine;

public class ResourceGroupRepresentative : ResourceUi
{
    #region SERIALIZED FIELDS

    [SerializeField]
    protected TooltipTriggerUI representativeTooltipTrigger;

    [SerializeField]
    private Color onShownColor;

    [SerializeField]
    private UnityEngine.UI.Image onShownIcon;
    
    #endregion

    private ResourcePanelGroupController _groupController;
    private Color _defaultBackgroundColor;

    public void Init(ResourcePanelGroupController groupController)
    {
        _groupController = groupController;
        _groupController.Shown += OnGroupShown;
        _groupController.Hidden += OnGroupHidden;

        // Captured here, so Init must run before the first Hidden event for the right colour to be
        // restored.
        _defaultBackgroundColor = backgroundImage.color;
    }

    public void SetGroupTooltip(string text)
    {
        representativeTooltipTrigger.SetId(text);
        SetTooltipText(text);
    }
    
    /// <summary>
    /// Keeps the alternate icon's sprite the same as the normal one, so swapping icons doesn't
    /// change the picture.
    /// </summary>
    public override void SetIconSprite(Sprite sprite)
    {
        base.SetIconSprite(sprite);
        onShownIcon.sprite = sprite;
    }

    private void OnGroupShown()
    {
        onShownIcon.gameObject.SetActive(true);
        icon.gameObject.SetActive(false);
        backgroundImage.color = onShownColor;
    }

    private void OnGroupHidden()
    {
        onShownIcon.gameObject.SetActive(false);
        icon.gameObject.SetActive(true);
        backgroundImage.color = _defaultBackgroundColor;
    }

    private void OnDestroy()
    {
        // Unity object test: unsubscribing is skipped when Init never ran or when the controller
        // has already been destroyed.
        if(_groupController)
        {
            _groupController.Shown -= OnGroupShown;
            _groupController.Hidden -= OnGroupHidden;
        }
    }
}
