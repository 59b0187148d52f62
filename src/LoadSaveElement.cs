/*
 * One entry in a save list that shows a thumbnail, name and date and lets the player rename or
 * delete the save. RefreshPanel binds it to a save directory and its info and can start an async
 * thumbnail load; AssignDisplayerWindow must be called before delete is used, since the
 * confirmation popup belongs to that window. Turning the toggle on shows the frame and edit
 * controls; finishing an edit writes the new name into the save info; confirming a delete removes
 * the directory and raises the static OnDeleteSave event.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

public class LoadSaveElement : MonoBehaviour
{
    [SerializeField] private RawImage rawImage;
    [SerializeField] protected InputFieldSwitchComponent inputFieldSwitchComponent;
    [SerializeField] private TextMeshProUGUI dateText;
    [SerializeField] private Toggle toggle;
    [SerializeField] private GameObject frameObj;
    [SerializeField] private Button deleteBtn;
    [SerializeField] private Image selectedImage;

    public string DirPath { get; private set; }
    public Toggle Toggle => toggle;
    public bool LoadingTextureStarted { get; private set; }
    /// <summary>
    /// Static, so one subscription hears deletions from every entry; it receives the deleted
    /// directory path.
    /// </summary>
    public static event Action<string> OnDeleteSave;
    public RectTransform rectTransform;

    protected SaveDisplayerWindow DisplayerWindow;
    private const string DeletePopupKey = "Code.saving.popup.delete";

    public SaveInfo SaveInfoData;

    private Texture2D _loadedTexture;

    private void Awake()
    {
        // Edit controls start hidden until the toggle is turned on.
        SetEditControlsState(false);
        toggle.onValueChanged.AddListener(SetEditControlsState);
        deleteBtn.onClick.AddListener(ConfirmDelete);
        // Unsubscribed in OnDestroy so the input field does not call into a destroyed entry.
        inputFieldSwitchComponent.OnEndEdit += RenameSaveName;
    }
    
    private void OnDestroy()
    {
        inputFieldSwitchComponent.OnEndEdit -= RenameSaveName;
        if (rawImage)
        {
            rawImage.texture = null;
        }

        // The thumbnail texture created in StartLoadTexture belongs to this entry and is destroyed
        // with it.
        if (_loadedTexture)
        {
            Destroy(_loadedTexture);
            _loadedTexture = null;
        }
    }

    protected virtual void SetEditControlsState(bool state)
    {
        SetFrameState(state);
        inputFieldSwitchComponent.SetButtonState(state);
    }
    
    private void RenameSaveName(string newName)
    {
        // An entry without a directory path has no save info to rename.
        if (IsEmptySlot()) return;

        var info = SaveHandler.LoadSaveInfoByDirPath(DirPath);
        info.Name = newName;
        SaveHandler.SerializeSaveInfoByDirPath(DirPath, info);
        // Turning the toggle off also hides the edit controls through the toggle listener.
        UnselectToggle();
    }
    
    public bool IsEmptySlot()
    {
        return string.IsNullOrEmpty(DirPath);
    }

    private void ConfirmDelete()
    {
        DisplayerWindow.SetEmptyKeyboardController();

        DisplayerWindow.decisionPopupController.Show(
            Language.LEManager.Get(DeletePopupKey),
            new DecisionPopup.PopupButtonSettings("Code.popup_confirm", DeleteSave),
            new DecisionPopup.PopupButtonSettings("Code.popup_cancel", DisplayerWindow.OnPopupClosed),
            DeletePopupKey);
    }

    private void DeleteSave()
    {
        // The recursive delete removes the whole save directory; the event is raised afterwards
        // with the same path.
        Directory.Delete(DirPath, true);
        OnDeleteSave?.Invoke(DirPath);
        DisplayerWindow.OnPopupClosed();
    }

    private void SetFrameState(bool state)
    {
        frameObj.SetActive(state);
    }

    public void SetTexture(Texture texture)
    {
        rawImage.texture = texture;
    }

    public void SetSaveNameText(string text)
    {
        inputFieldSwitchComponent.SetInputFieldText(text);
    }

    public void SetDate(DateTime dateTime)
    {
        // Invariant culture keeps the date format the same on every device locale.
        dateText.text = dateTime.ToString(CultureInfo.InvariantCulture);
    }

    public void SetDirPath(string dirPath)
    {
        DirPath = dirPath;
    }

    public void AssignDisplayerWindow(SaveDisplayerWindow displayerWindow)
    {
        DisplayerWindow = displayerWindow;
    }

    public async void StartLoadTexture()
    {
        // Set before the existence check, so an entry with no screenshot still counts as started.
        LoadingTextureStarted = true;
        var screenshotPath = SaveHandler.GetScreenshotPath(DirPath);
        if (!File.Exists(screenshotPath))
        {
            return;
        }

        var getBytesTask = TextureUtilities.LoadBytesAsync(screenshotPath);
        await Task.Run(()=> getBytesTask);

        // The entry may have been destroyed during the read; Unity's bool check on a destroyed
        // object is false, so nothing is touched.
        if (!this)
        {
            return;
        }

        // The 1x1 size is replaced by the image's own size when LoadImage decodes the bytes.
        var texture = new Texture2D(1, 1);
        texture.LoadImage(getBytesTask.Result);
        SetTexture(texture);
        // An earlier thumbnail is destroyed only after the new one is shown, so repeated loads do
        // not keep old textures.
        if (_loadedTexture)
        {
            Destroy(_loadedTexture);
        }

        _loadedTexture = texture;
    }

    public void RefreshPanel(SaveFileInfo saveFileInfo, bool startLoadTexture)
    {
        SetDirPath(saveFileInfo.DirPath);
        SetSaveInfoData(saveFileInfo.Data);
        if (startLoadTexture)
        {
            StartLoadTexture();
        }
    }

    private void SetSaveInfoData(SaveInfo data)
    {
        SaveInfoData = data;
        SetDate(data.DateTime);
    }

    public void UnselectToggle()
    {
        toggle.isOn = false;
    }

    public void AllowDelete(bool state)
    {
        deleteBtn.gameObject.SetActive(state);
    }
}
