/*
 * A save window built on SaveDisplayerWindow. StartSaving stops on an active transmission
 * dialogue, asks for confirmation before overwriting an existing directory, and otherwise saves
 * right away. Saving shows a blocking popup, waits one frame, then runs the async save with its
 * errors wrapped. After a successful save, the selected list element is refreshed from disk. For a
 * new save, that element becomes deletable and a fresh placeholder is spawned at the top.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using Core.Configs;
using DecisionPopup;
using static LogPrinter;
using TransmissionSystem;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using MapOperator.Runtime.Utils.Async;
using Zenject;

namespace UI.EscMenu
{
    public class SaveWindow : SaveDisplayerWindow
    {
        [SerializeField] private Button saveButton;

        [Inject] private DecisionPopupController _decisionPopupController;
        [Inject] private TransmissionManager _transmissionManager;

        [Inject] public MapEssentials.Map Map;
        
        private const string _endTransmissionPopupKey = "Code.saving.popup.endTransmission";
        private const string _overwritePopupKey = "Code.saving.popup.overwrite";
        private const string _savingPopupKey = "Code.saving.popup.saving";
        private const string _savedAsPopupKey = "Code.saving.popup.savedAs";

        private bool _saveSucceeded;

        protected override LoadSaveElement LoadSavePanelElementPrefab => SaveUIConfig.SavePanelElement;

        public static string NewFileName => Language.LEManager.Get("Code.saving.newFile");

        /// <summary>
        /// A null or empty directoryName means a new save. While a transmission is active, only a
        /// confirm popup appears and nothing is saved.
        /// </summary>
        public void StartSaving(string directoryName, string saveName)
        {
            if (_transmissionManager.ActiveDialogueId != null)
            {
                SetEmptyKeyboardController();

                _decisionPopupController.Show(Language.LEManager.Get(_endTransmissionPopupKey),
                    new PopupButtonSettings("Code.popup_confirm", OnPopupClosed),
                    label: _endTransmissionPopupKey);
            }
            else if (!IsNewSave(directoryName))
            {
                SetEmptyKeyboardController();
                _decisionPopupController.Show(Language.LEManager.Get(_overwritePopupKey),
                    new PopupButtonSettings("Code.popup_confirm", () =>
                    {
                        OverwriteSaveCoroutine(directoryName, saveName);
                    }),
                    new PopupButtonSettings("Code.popup_cancel", OnPopupClosed),
                    _overwritePopupKey);
            }
            else
            {
                RunSaveCoroutine(directoryName, saveName);
            }
        }

        /// <summary>
        /// StartCoroutine runs SaveCoroutine up to its first yield immediately, so the saving popup
        /// is shown before OnPopupClosed runs.
        /// </summary>
        private void OverwriteSaveCoroutine(string directoryName, string saveName)
        {
            RunSaveCoroutine(directoryName, saveName);
            OnPopupClosed();
        }

        private void RunSaveCoroutine(string directoryName, string saveName)
        {
            StartCoroutine(SaveCoroutine(directoryName, saveName));
        }

        private IEnumerator SaveCoroutine(string directoryName, string saveName)
        {
            // Lock saving process
            _decisionPopupController.Show(Language.LEManager.Get(_savingPopupKey), label: _savingPopupKey);

            // Waits one frame so the saving popup can render before the save work starts.
            yield return null;
            
            MapOperator.Runtime.Utils.Async.TaskExtensions.WrapErrors(OnSaveBtnClicked(directoryName, saveName)); // Catches all exceptions
        }

        private async Task OnSaveBtnClicked(string directoryName, string saveName) // Invokes the save game method in another async function so it doesn't freeze the loading gif
        {
            await Save(directoryName, saveName);
            await Task.Yield(); // Wait for next frame, so all save actions will be done.

            // The folder checked is the one for SaveHandler.LastMapPlayed, not the directoryName
            // that was passed in.
            string dirPath = SaveHandler.GetSaveFolderPath(SaveHandler.LastMapPlayed);

            // Leave this code after any save methods, cause it allows player continue saving process.
            if (_saveSucceeded && Directory.Exists(dirPath))
            {
                SaveInfo saveInfo = SaveHandler.LoadSaveInfoByDirPath(dirPath);
                SaveFileInfo saveFileInfo = new SaveFileInfo(saveInfo, dirPath);
                // The selected toggle is the element the save was started from, and it is
                // refreshed to show the new save info.
                LoadSaveElement loadSaveElement = toggleGroup.GetFirstActiveToggle().GetComponent<LoadSaveElement>();
                loadSaveElement.RefreshPanel(saveFileInfo, true);
                loadSaveElement.UnselectToggle();
                // A new save turns the placeholder into a real entry, which becomes deletable, and
                // a new placeholder is added at index 0. An overwritten save moves to index 1,
                // just below the placeholder.
                if (IsNewSave(directoryName))
                {
                    loadSaveElement.AllowDelete(true);
                    SpawnEmptyElement();
                }
                else
                {
                    loadSaveElement.transform.SetSiblingIndex(1);
                }
            }
        }

        /// <summary>
        /// _saveSucceeded is reset at the start and set only from SaveGame's result. Low disk space
        /// or an exception leaves it false, so the list refresh is skipped. Every path resets the
        /// saving popup before showing its outcome popup.
        /// </summary>
        private async Task Save(string directoryName, string saveName)
        {
            try
            {
                _saveSucceeded = false;
                PrintLog("Saving the game started from the SaveWindow", "SAVE SYSTEM - ");

                if (SaveHandler.IsThereMinimumSpaceToSave())
                {
                    bool success = await SaveHandler.SaveGame(Map, directoryName, saveName);
                    _saveSucceeded = success;
                    print("Before reset decision popUp");
                    _decisionPopupController.ResetPopup();

                    print("Save window result: " + success);
                    if (success)
                    {
                        SetEmptyKeyboardController();
                        _decisionPopupController.Show(GetConfirmMessage(saveName), new PopupButtonSettings("Code.popup_confirm", OnPopupClosed), label: _savedAsPopupKey);
                    }
                    else
                    {
                        ShowErrorPopup();
                    }
                }
                else
                {
                    _decisionPopupController.ResetPopup();
                    SetEmptyKeyboardController();
                    _decisionPopupController.ShowThereIsNoSpacePopup(OnPopupClosed);
                }
            }
            catch (Exception e)
            {
                PrintLogErrorEditor($"{e}");
                _saveSucceeded = false;
                _decisionPopupController.ResetPopup();
                ShowErrorPopup();
            }
        }

        private string GetConfirmMessage(string saveName)
        {
            // For saveName "Base", the "{x}" placeholder in the localized text becomes "[Base]".
            return Language.LEManager.Get(_savedAsPopupKey).Replace("{x}", $"[{saveName}]");
        }

        private void ShowErrorPopup()
        {
            SetEmptyKeyboardController();
            _decisionPopupController.Show(TranslationHelper.ErrorText,
                new PopupButtonSettings("Code.popup_confirm", OnPopupClosed), label: "SaveError");
        }

        public override void Show()
        {
            // After the base lists the existing saves, a new-file placeholder is added above them.
            base.Show();
            SpawnEmptyElement();
        }

        /// <summary>
        /// The placeholder sits at index 0, shows the localized new-file name and cannot be
        /// deleted.
        /// </summary>
        private void SpawnEmptyElement()
        {
            LoadSaveElement loadSaveElement = SpawnPanelElement();
            loadSaveElement.transform.SetSiblingIndex(0);
            loadSaveElement.SetSaveNameText(NewFileName);
            loadSaveElement.AllowDelete(false);
        }
        
        private static bool IsNewSave(string directoryName)
        {
            return string.IsNullOrEmpty(directoryName);
        }
    }
}
