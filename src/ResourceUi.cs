/*
 * Displays one resource: its icon, the amount as text, a fill bar of the amount against the
 * remaining space, and a tooltip made from the resource's name and description. Init records
 * ResourceType, which the group controller uses to look up quantities, and names the GameObject
 * after the resource id.
 */
using System.Text;
using Data.Resorces;
using Gameplay.GameResources;
using TMPro;
using UI.Tooltips;
using UnityEngine;
using UnityEngine.UI;

public class ResourceUi : UIObject
{
    [SerializeField]
    protected Image icon;

    [SerializeField]
    protected TextMeshProUGUI amountText;

    [SerializeField]
    protected Image bar;

    [SerializeField]
    protected Image backgroundImage;

    [SerializeField]
    protected TooltipTriggerUI tooltipTrigger;

    public ResourceID ResourceType { get; private set; }

    public void Init(ResourceData resourceData, float amount, float spaceLeft)
    {
        ResourceType = resourceData.ResourceType;
        base.name = resourceData.Id;
        SetIconSprite(resourceData.SpriteUI);
        UpdateResourceAmount(amount, spaceLeft);
        SetTooltipText(GetContentText(resourceData));
    }

    protected virtual string GetContentText(ResourceData resourceData)
    {
        // The name is wrapped in a white color tag; AppendLine(NewLine) writes two line breaks,
        // which leaves a blank line before the description.
        StringBuilder stringBuilder = new StringBuilder("<color=white>" + resourceData.GetName() + "</color>");
        stringBuilder.AppendLine(System.Environment.NewLine);
        stringBuilder.AppendLine(resourceData.GetDescription());
        return stringBuilder.ToString();
    }

    protected virtual void SetTooltipText(string text)
    {
        // The tooltip trigger is optional; with none assigned, no text is set.
        if ((bool)tooltipTrigger)
        {
            tooltipTrigger.SetId(text);
        }
    }

    public void UpdateResourceAmount(float amount, float spaceLeft)
    {
        // The "0.#" format shows at most one decimal, so 13 shows as "13" and 4.5 as "4.5".
        amountText.text = amount.ToString("0.#");
        // The bar shows the share of the amount in amount plus free space; 30 stored with 70 free
        // gives 0.3.
        bar.fillAmount = amount / (amount + spaceLeft);
    }

    public virtual void SetIconSprite(Sprite sprite)
    {
        icon.sprite = sprite;
    }

    public void Show()
    {
        base.gameObject.SetActive(value: true);
    }

    public void Hide()
    {
        base.gameObject.SetActive(value: false);
    }
}
