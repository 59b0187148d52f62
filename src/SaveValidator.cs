/*
 * Starts loading a save only if its recorded version passes VersionValidator. Otherwise it logs
 * the version and shows a translated popup saying the save is unsupported.
 */
using System;
using DecisionPopup;
using Language;
using UnityEngine;
using Zenject;

public class SaveValidator
{
    private const string UnsupportedSaveTranslationKey = "Code.popup.unsupportedSave";
    
    [Inject] private DecisionPopupController _decisionPopupController;
    
    public void Run(string path, SaveInfo saveInfo)
    {
        if (VersionValidator.Validate(saveInfo.Version))
        {
            SaveHandler.LoadMap(path, saveInfo);
            return;
        }
        
        Debug.Log($"Unsupported save: {saveInfo.Version}");
        // The popup has one OK button with no callback, so dismissing it does nothing more. The
        // translation key is passed again as the last argument.
        _decisionPopupController.Show(
            LEManager.Get(UnsupportedSaveTranslationKey),
            new PopupButtonSettings("Code.popup_ok", null), 
            null,
            UnsupportedSaveTranslationKey
        );
    }
}
