/*
 * Serializable pair of a footer button sprite and its tooltip id.
 */
using UI;
using UnityEngine;

[System.Serializable]
public class FooterButtonDraft
{
    public Sprite buttonSprite;

    [Temp.CollectId("ui_tooltip")]
    public string tooltipId;
}
