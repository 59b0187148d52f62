/*
 * Drives a configuration panel shown over a tile grid. It takes over the grid's start and back
 * buttons, resets its inputs and loads emblem textures from Addressables each time it is enabled,
 * lets the player cycle emblems, and turns the dropdown choices into a ConfigurationData.
 * AssingTilerView must run before either button is clicked, since both handlers use the stored
 * controller. The first start press shows the panel, and a later press with a tile chosen loads
 * the tile and hides it. On disable the loaded textures are released, except the one currently
 * selected.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.UI;

public class ConfigurationView : MonoBehaviour
{
    [SerializeField]
    private GameObject all;
    [SerializeField]
    private TMP_InputField nameZoneInputField;
    [SerializeField]
    private TMP_Dropdown dificulty;
    [SerializeField]
    private TMP_Dropdown events;
    [SerializeField]
    private TMP_Dropdown listChalange;

    [SerializeField]
    private Image emblemImage;
    [SerializeField]
    private Button emblemLeft;
    [SerializeField]
    private Button emblemRight;

    /// <summary>
    /// Index into listSprites of the emblem on screen; the click handlers wrap it at both ends.
    /// </summary>
    private int curentImageIndex;
    private TilesGridController _tilesGridController;
    /// <summary>
    /// Filled asynchronously by LoadAddress and replaced by an empty list in Releast.
    /// </summary>
    List<Texture2D> listSprites = new List<Texture2D>();
    private bool show = false;

    /// <summary>
    /// Visibility is read from the panel root's active state, not from the show field.
    /// </summary>
    public bool ConfigurationViewShowed => all.activeSelf;

    private bool wasLoadSprites = false;


    private void Awake()
    {
        emblemLeft.onClick.AddListener(OnClickLeft);
        emblemRight.onClick.AddListener(OnClickRight);
    }


    internal void AssingTilerView(TilesGridController tilesGridController)
    {
        _tilesGridController = tilesGridController;

        // Clearing the listeners first means repeated calls never stack handlers on the grid
        // buttons.
        _tilesGridController.startButton.onClick.RemoveAllListeners();
        _tilesGridController.startButton.onClick.AddListener(StartGameClick);

        _tilesGridController.backButton.onClick.RemoveAllListeners();
        _tilesGridController.backButton.onClick.AddListener(BackButtonClick);
    }

    void StartGameClick()
    {
        if (ConfigurationViewShowed)
        {
            // Vector3Int.zero counts as no tile chosen, so start does nothing until a tile is
            // selected.
            if (_tilesGridController.tileSelector.CurrentTileCoord != Vector3Int.zero)
            {
                _tilesGridController.LoadTile();
                Hide();
            }
        }
        else
        {
            Show();
        }
    }

    void BackButtonClick()
    {
        Debug.LogError("BackButtonClick");
        if (ConfigurationViewShowed)
        {
            Hide();
        }
        else
        {
            // With the panel already hidden, back leaves the tiler itself.
            _tilesGridController.HideTiler();
        }
    }

    private void OnEnable()
    {
        // Inputs are reset before loading, so the emblem image stays empty until the textures
        // arrive.
        SetDefaultValue();   
        LoadEmblem();
    }
    private void SetDefaultValue()
    {
        nameZoneInputField.text = "";
        dificulty.value = 0;
        events.value = 0;
        listChalange.value = 0;
        emblemImage.sprite = null;
    }
    private void OnDisable()
    {
        Releast();
    }
    public void Show()
    {
        show = true;
        all.gameObject.SetActive(show);
    }

    public void Hide()
    {
        show = false;
        all.gameObject.SetActive(show);
    }
    public MapEssentials.From112.WebServices.ConfigurationData PrepareConfiguratData()
    {
        MapEssentials.From112.WebServices.ConfigurationData configurationData = null;
        try
        {
            configurationData = new MapEssentials.From112.WebServices.ConfigurationData();

            // With no textures loaded, this indexing throws. The catch logs it, and the object
            // already created is returned with its fields unset.
            configurationData.textureEmblem = listSprites[curentImageIndex];
            configurationData.nameZone = nameZoneInputField.text;

            // Dropdown positions map in order: 0 easy, 1 medium, 2 hard. Any other value leaves
            // the field at its default.
            if (dificulty.value == 0)
            {
                configurationData.dificulty = MapEssentials.From112.WebServices.Dificulty.easy;
            }
            else if (dificulty.value == 1)
            {
                configurationData.dificulty = MapEssentials.From112.WebServices.Dificulty.medium;
            }
            else if (dificulty.value == 2)
            {
                configurationData.dificulty = MapEssentials.From112.WebServices.Dificulty.hard;
            }

            // Positions 0, 1 and 2 select the three event values in the order written. Other
            // values leave the field unset.
            if (events.value == 0)
            {
                configurationData.gameEvents = MapEssentials.From112.WebServices.GameEvents.erthquake;
            }
            else if (events.value == 1)
            {
                configurationData.gameEvents = MapEssentials.From112.WebServices.GameEvents.tornado;
            }
            else if (events.value == 2)
            {
                configurationData.gameEvents = MapEssentials.From112.WebServices.GameEvents.atomicWar;
            }

            // Only the first two challenge positions are mapped.
            if (listChalange.value == 0)
            {
                configurationData.gameChalange = MapEssentials.From112.WebServices.GameChalange.NoElectrisity;
            }
            else if (listChalange.value == 1)
            {
                configurationData.gameChalange = MapEssentials.From112.WebServices.GameChalange.OldPeopleGoodBuy;
            }

        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
            Debug.LogError("Creating data fail");
        }
        return configurationData;
    }


    private void OnClickLeft()
    {
        // With 3 textures at index 0, left gives -1, which wraps to 2.
        curentImageIndex--;
        if (curentImageIndex < 0)
        {
            curentImageIndex = listSprites.Count - 1;
        }
        if (curentImageIndex >= listSprites.Count)
        {
            curentImageIndex = 0;
        }
        // Sprites here come from Sprite.Create, so the old one is destroyed before it is replaced.
        // The underlying texture stays in the list.
        if (emblemImage.sprite != null)
        {
            Destroy(emblemImage.sprite);
        }
        emblemImage.sprite = Sprite.Create(listSprites[curentImageIndex], new Rect(0, 0, listSprites[curentImageIndex].width, listSprites[curentImageIndex].height), new Vector2(0.5f, 0.5f));
    }

    private void OnClickRight()
    {
        // With 3 textures at index 2, right gives 3, which wraps to 0.
        curentImageIndex++;
        if (curentImageIndex < 0)
        {
            curentImageIndex = listSprites.Count - 1;
        }
        if (curentImageIndex >= listSprites.Count)
        {
            curentImageIndex = 0;
        }
        if (emblemImage.sprite != null)
        {
            Destroy(emblemImage.sprite);
        }
        emblemImage.sprite = Sprite.Create(listSprites[curentImageIndex], new Rect(0, 0, listSprites[curentImageIndex].width, listSprites[curentImageIndex].height), new Vector2(0.5f, 0.5f));
    }

    private void SetSpritDefault()
    {
        // Runs once loading has finished and shows the first texture.
        curentImageIndex = 0;
        if (emblemImage.sprite != null)
        {
            Destroy(emblemImage.sprite);
        }
        emblemImage.sprite = Sprite.Create(listSprites[curentImageIndex], new Rect(0, 0, listSprites[curentImageIndex].width, listSprites[curentImageIndex].height), new Vector2(0.5f, 0.5f));
    }

    string GetAdressableLabel()
    {
        return "Emblem";
    }

    void LoadEmblem()
    {
        // Looks up every location under the emblem label; the callback then loads each asset.
        var op2 = Addressables.LoadResourceLocationsAsync(GetAdressableLabel());
        op2.Completed += LoadSpriteEmblem_Completed;
    }

    private void LoadSpriteEmblem_Completed(UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<IList<IResourceLocation>> obj)
    {
        // Each asset is awaited before the next one starts, so the textures are appended in
        // location order.
        var task = LoadAddress(obj.Result, listSprites);
        TrulyLoadSprite(task);
    }
    private static async Task LoadAddress<T>(IList<IResourceLocation> loadedLocations, List<T> loadAsset) where T : Object
    {
        foreach (IResourceLocation resourceLocation in loadedLocations)
        {
            var asset = await Addressables.LoadAssetAsync<T>(resourceLocation).Task;
            loadAsset.Add(asset);

        }
    }

    private async void TrulyLoadSprite(Task task)
    {
        // The flag and the default sprite are set only after every texture has loaded.
        await task;
        wasLoadSprites = true;
        SetSpritDefault();
    }

    void Releast()
    {
        // Every texture except the selected one is released back to Addressables.
        foreach (Texture2D texture2D in listSprites)
        {
            if (texture2D != listSprites[curentImageIndex])
            {
                Addressables.Release(texture2D);
            }
        }

        if (emblemImage != null && emblemImage.sprite != null)
        {
            Destroy(emblemImage.sprite);
        }
        listSprites = null;
        // A fresh list lets the next OnEnable load again without adding duplicates.
        listSprites = new List<Texture2D>();
    }


}
