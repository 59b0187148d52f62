/*
 * Shows or hides a speaker portrait for each dialogue line, looking up the sprite by a normalized
 * speaker id. The portrait object starts hidden from Awake.
 */
using System;
using DialogueSystem.Runtime.Data;
using DialogueSystem.Runtime.Core;
using UnityEngine;
using UnityEngine.UI;

public class DialoguePortraitSetter : MonoBehaviour
{
    [SerializeField] private Image portraitImage;
    [SerializeField] private CallersTypeArtContainer callersTypeArtContainer;
    [SerializeField] private GameObject objectToHide;
    private void Awake()
    {
        SetPortraitState(false);
    }

    public void HandlePortrait(DialogueLine dialogueLine)
    {
        // The speaker is lowercased, and any name containing "citizen" or "squad" collapses to
        // that word. For example, "Squad_Alpha" looks up "squad". Other names are looked up
        // lowercased, and null or empty names pass through unchanged.
        string caller = dialogueLine._speaker;

        if (!String.IsNullOrEmpty(caller))
        {
            caller = caller.ToLower();
        
            if (caller.Contains("citizen"))
            {
                caller = "citizen";
            }
            else if (caller.Contains("squad"))
            {
                caller = "squad";
            }
        }
        
        // When no sprite is found, an operator line keeps whatever portrait is already shown, and
        // any other speaker hides it.
        Sprite currentCallerSprite = callersTypeArtContainer.GetCallerSpriteById(caller);

        if (currentCallerSprite)
        {
            portraitImage.sprite = currentCallerSprite;
            SetPortraitState(true);
        }
        else
        {
            if (dialogueLine.IsSpeakerOperator())
            {
                return;
            }
            HidePortrait();
        }
    }

    private void SetPortraitState(bool state)
    {
        objectToHide.SetActive(state);
    }

    public void HidePortrait()
    {
        SetPortraitState(false);
    }
}
