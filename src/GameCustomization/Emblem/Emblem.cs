/*
 * Lets the player edit an emblem in a panel, with a live preview. Start builds one clickable
 * swatch per configured icon color and background color, wires the shape and panel buttons, and
 * gives the preview Image its own copy of the config's UI material. Each Set method writes one
 * field of a working EmblemData and pushes the matching color or texture into that copy. Open
 * seeds the working data from the emblem stored in GameCustomize, Confirm hands it back, and Back
 * closes without saving. LoadDefault must run after LoadSettings, because SetIconColor walks the
 * swatch arrays that LoadSettings fills.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Extensions;
using Zenject;

namespace GameCustomization.Emblem
{
    public class Emblem : MonoBehaviour
    {
        [Inject] private GameCustomizeConfig _config;
        [Inject] private GameCustomize _customize;
        [Inject] private EmblemMaterial _material;

        [SerializeField] private EmblemColorsItem colorItemPrefab;
        
        [SerializeField] private RectTransform iconColorsGroup;
        [SerializeField] private RectTransform backgroundColorsGroup;
        
        [SerializeField] private GameObject panel;
        
        [SerializeField] private Image emblem;
        [SerializeField] private Button nextIconShapeBtn;
        [SerializeField] private Button previousIconShapeBtn;
        [SerializeField] private Button nextBackgroundShapeBtn;
        [SerializeField] private Button previousBackgroundShapeBtn;
        [SerializeField] private Button confirmBtn;
        [SerializeField] private Button backBtn;
        [SerializeField] private Button openBtn;
        
        /// <summary>
        /// Swatches are kept in config order, so an array index equals a color ID; the Set color
        /// methods rely on this to frame the selected swatch.
        /// </summary>
        private EmblemColorsItem[] _emblemColors;
        private EmblemColorsItem[] _backgroundColors;
        
        private EmblemData _currentData;
        /// <summary>
        /// Per-component copy of the config's uiMaterial, created in LoadDefault; every Set method
        /// writes into it, so it must exist before any of them run.
        /// </summary>
        private Material _tempMaterial;

        [Serializable]
        public struct EmblemConfig
        {
            public Color[] iconColors;
            public Color[] backgroundColors;
            public Sprite[] difficultyTextures;
            public EmblemData defaultData;
            public Material uiMaterial;
            public Material uiGameMaterial;
            public Material gameMaterial;
        }

        private void Start()
        {
            LoadSettings();
            LoadButtons();
            LoadDefault();
        }

        private void LoadSettings()
        {
            // Clearing both groups first stops new swatches from being added beside children
            // already placed under them.
            iconColorsGroup.DestroyChildren();
            backgroundColorsGroup.DestroyChildren();

            _emblemColors = new EmblemColorsItem[_config.emblem.iconColors.Length];

            for (var i = 0; i < _config.emblem.iconColors.Length; i++)
            {
                var newEmblemColor = Instantiate(colorItemPrefab, iconColorsGroup);
                // Each swatch gets its loop index as its ID and SetIconColor as its callback, so
                // clicking it selects that config color.
                newEmblemColor.Init(i, _config.emblem.iconColors[i], SetIconColor);
                _emblemColors[i] = newEmblemColor;
            }

            _backgroundColors = new EmblemColorsItem[_config.emblem.backgroundColors.Length];
            
            for (var i = 0; i < _config.emblem.backgroundColors.Length; i++)
            {
                var newBackgroundColor = Instantiate(colorItemPrefab, backgroundColorsGroup);
                newBackgroundColor.Init(i, _config.emblem.backgroundColors[i], SetBackgroundColor);
                _backgroundColors[i] = newBackgroundColor;
            }
        }

        private void LoadDefault()
        {
            // Copying keeps the color and texture writes below off the shared material asset,
            // which every other user of uiMaterial would otherwise see.
            _tempMaterial = new Material(_config.emblem.uiMaterial);
            emblem.material = _tempMaterial;
            
            SetIconColor(_config.emblem.defaultData.iconColorID);
            SetBackgroundColor(_config.emblem.defaultData.backgroundColorID);
            
            SetIconShape(_config.emblem.defaultData.iconID);
            SetBackgroundShape(_config.emblem.defaultData.backgroundID);
        }

        public void SetIconColor(int id)
        {
            _currentData.iconColorID = id;
            // The id indexes the config array with no range check. The loop then frames only the
            // matching swatch: id 2 turns on swatch 2's frame and turns off all the others.
            _tempMaterial.SetColor(_material.EmblemIconColor, _config.emblem.iconColors[id]);
            
            for (var i = 0; i < _emblemColors.Length; i++)
            {
                _emblemColors[i].SetFrame(id == i);
            }
        }

        public void SetBackgroundColor(int id)
        {
            _currentData.backgroundColorID = id;
            _tempMaterial.SetColor(_material.EmblemBackgroundColor, _config.emblem.backgroundColors[id]);
            
            for (var i = 0; i < _backgroundColors.Length; i++)
            {
                _backgroundColors[i].SetFrame(id == i);
            }
        }
        
        public void SetIconShape(int id)
        {
            _currentData.iconID = id;
            // Shapes come from the lists EmblemMaterial has loaded, not from the config, and the
            // id is used as an index with no range check.
            _tempMaterial.SetTexture(_material.EmblemIconShape, _material.LoadedIconShapes[id]);
        }
        
        public void SetBackgroundShape(int id)
        {
            _currentData.backgroundID = id;
            _tempMaterial.SetTexture(_material.EmblemBackgroundShapeUI, _material.LoadedBackgroundShapes[id]);
        }

        /// <summary>
        /// Start calls this once. Each further call would add another listener, so one click would
        /// run its handler once per call.
        /// </summary>
        public void LoadButtons()
        {
            nextIconShapeBtn.onClick.AddListener(NextIconShape);
            previousIconShapeBtn.onClick.AddListener(PreviousIconShape);
            nextBackgroundShapeBtn.onClick.AddListener(NextBackgroundShape);
            previousBackgroundShapeBtn.onClick.AddListener(PreviousBackgroundShape);
            confirmBtn.onClick.AddListener(Confirm);
            backBtn.onClick.AddListener(Back);
            openBtn.onClick.AddListener(Open);
        }

        /// <summary>
        /// Steps forward through the loaded icon shapes and wraps: with 5 shapes, ID 4 goes to 0
        /// and any other ID goes up by one.
        /// </summary>
        private void NextIconShape()
        {
            if (_currentData.iconID != _material.LoadedIconShapes.Count - 1)
            {
                SetIconShape(_currentData.iconID + 1);
            }
            else
            {
                SetIconShape(0);
            }
        }
        
        /// <summary>
        /// Steps backward and wraps: with 5 shapes, ID 0 goes to 4 and any other ID goes down by
        /// one.
        /// </summary>
        private void PreviousIconShape()
        {
            if (_currentData.iconID != 0)
            {
                SetIconShape(_currentData.iconID - 1);
            }
            else
            {
                SetIconShape(_material.LoadedIconShapes.Count - 1);
            }
        }
        
        /// <summary>
        /// Same wrap-around as NextIconShape, over the loaded background shapes.
        /// </summary>
        private void NextBackgroundShape()
        {
            if (_currentData.backgroundID != _material.LoadedBackgroundShapes.Count - 1)
            {
                SetBackgroundShape(_currentData.backgroundID + 1);
            }
            else
            {
                SetBackgroundShape(0);
            }
        }
        
        /// <summary>
        /// Same wrap-around as PreviousIconShape, over the loaded background shapes.
        /// </summary>
        private void PreviousBackgroundShape()
        {
            if (_currentData.backgroundID != 0)
            {
                SetBackgroundShape(_currentData.backgroundID - 1);
            }
            else
            {
                SetBackgroundShape(_material.LoadedBackgroundShapes.Count - 1);
            }
        }

        public void Confirm()
        {
            // GameCustomize stores the data and raises OnLoadEmblem before the panel hides.
            _customize.LoadEmblem(_currentData);
            panel.SetActive(false);
        }

        /// <summary>
        /// Unconfirmed edits are dropped, because the next Open reloads every ID from
        /// GameCustomize.
        /// </summary>
        private void Back()
        {
            panel.SetActive(false);
        }

        private void Open()
        {
            // Hands the preview material and the stored emblem to EmblemMaterial first. The four
            // Set calls then copy the stored IDs into the working data and update the swatch
            // frames before the panel is shown.
            _material.LoadMaterialUI(_tempMaterial, _customize.Emblem);
            SetIconColor(_customize.Emblem.iconColorID);
            SetBackgroundColor(_customize.Emblem.backgroundColorID);
            SetIconShape(_customize.Emblem.iconID);
            SetBackgroundShape(_customize.Emblem.backgroundID);
            panel.SetActive(true);
        }
    }
}
