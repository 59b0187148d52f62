/*
 * Loads emblem shape images from the streaming assets folders Emblem/Logo and Emblem/Banner into
 * textures, builds three shared materials from config templates and keeps them in step with the
 * player's emblem. Injection sets the order: the images load before the materials are built, then
 * the handler subscribes to the emblem-load event and runs once for the current emblem. Each
 * emblem field is an index into a config colour list or a loaded texture list. Dispose
 * unsubscribes the handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Utilities.Extensions;
using Zenject;
using static GameCustomization.Emblem.Emblem;

namespace GameCustomization.Emblem
{
    public class EmblemMaterial : IDisposable
    {
        public List<Texture2D> LoadedIconShapes { get; } = new(); 
        public List<Texture2D> LoadedBackgroundShapes { get; } = new(); 
    
        public static Material UiMaterial;
        public static Material UiGameMaterial;
        public static Material GameMaterial;
        
        /// <summary>
        /// Shader property IDs are resolved once; the UI materials take the background shape in
        /// _EmblemBackground, and the game material takes it in _MainTex.
        /// </summary>
        public readonly int EmblemIconColor = Shader.PropertyToID("_EmblemIconColor");
        public readonly int EmblemBackgroundColor = Shader.PropertyToID("_EmblemBackgroundColor");
        public readonly int EmblemIconShape = Shader.PropertyToID("_EmblemIcon");
        public readonly int EmblemBackgroundShapeUI = Shader.PropertyToID("_EmblemBackground");
        public readonly int EmblemBackgroundShapeGame = Shader.PropertyToID("_MainTex");
        private readonly int DifficultyTexture = Shader.PropertyToID("_DifficultyTexture");

        private GameCustomize _customize;
        private EmblemConfig _config;

        [Inject]
        public void Inject(GameCustomize customize, GameCustomizeConfig config)
        {
            _customize = customize;
            _config = config.emblem;
            
            LoadData();
            
            // new Material copies each template so that later SetColor and SetTexture calls leave
            // the config assets unchanged; each injection replaces these static fields.
            UiMaterial = new Material(_config.uiMaterial);
            UiGameMaterial = new Material(_config.uiGameMaterial);
            GameMaterial = new Material(_config.gameMaterial);
            
            _customize.OnLoadEmblem += OnLoadEmblem;
            
            OnLoadEmblem(_customize.Emblem);
        }

        private void OnLoadEmblem(EmblemData data)
        {
            // A default emblem leaves the materials with their template values.
            if (data.IsDefault()) return;
            
            LoadMaterialUI(UiMaterial, _customize.Emblem);
            LoadMaterialUI(UiGameMaterial, _customize.Emblem);
            LoadMaterialGame(GameMaterial, _customize.Emblem);
        }

        public void LoadMaterialUI(Material materialToLoad, EmblemData data)
        {
            // Each ID must be in range of its config list or loaded texture list, otherwise the
            // indexing throws; texture IDs follow the Directory.GetFiles enumeration order, which
            // is not guaranteed to be sorted.
            materialToLoad.SetColor(EmblemIconColor, _config.iconColors[data.iconColorID]);
            materialToLoad.SetColor(EmblemBackgroundColor, _config.backgroundColors[data.backgroundColorID]);
            materialToLoad.SetTexture(EmblemIconShape, LoadedIconShapes[data.iconID]);
            materialToLoad.SetTexture(EmblemBackgroundShapeUI, LoadedBackgroundShapes[data.backgroundID]);
        }
        
        public void LoadMaterialGame(Material materialToLoad, EmblemData data)
        {
            materialToLoad.SetColor(EmblemIconColor, _config.iconColors[data.iconColorID]);
            materialToLoad.SetColor(EmblemBackgroundColor, _config.backgroundColors[data.backgroundColorID]);
            materialToLoad.SetTexture(EmblemIconShape, LoadedIconShapes[data.iconID]);
            // Differs from LoadMaterialUI only in writing the background shape to _MainTex.
            materialToLoad.SetTexture(EmblemBackgroundShapeGame, LoadedBackgroundShapes[data.backgroundID]);
        }

        public void SetDifficulty(int level)
        {
            // Only the UI material receives the difficulty texture, and level indexes the config's
            // difficultyTextures directly.
            UiMaterial.SetTexture(DifficultyTexture, _config.difficultyTextures[level].texture);
        }

        public void Dispose()
        {
            _customize.OnLoadEmblem -= OnLoadEmblem;
        }
        
        private void LoadData()
        {
            string logoDirectory = Path.Combine(Application.streamingAssetsPath, "Emblem", "Logo");
            string bannerDirectory = Path.Combine(Application.streamingAssetsPath, "Emblem", "Banner");

            // If either folder is missing, nothing loads and both texture lists stay empty, so any
            // later material load with an emblem throws on indexing.
            if (!Directory.Exists(logoDirectory) || !Directory.Exists(bannerDirectory))
            {
                Debug.LogError($"Can not find directory {logoDirectory} or {bannerDirectory}");
                return;
            }
            foreach (var file in Directory.GetFiles(logoDirectory))
            {
                if (IsImageFile(file))
                {
                    byte[] fileData = File.ReadAllBytes(file);
                    // The 2×2 size is a placeholder; LoadImage resizes the texture to the decoded
                    // image.
                    Texture2D texture = new Texture2D(2, 2);
                    texture.LoadImage(fileData);
                    LoadedIconShapes.Add(texture);
                }
            }
            
            foreach (var file in Directory.GetFiles(bannerDirectory))
            {
                if (IsImageFile(file))
                {
                    byte[] fileData = File.ReadAllBytes(file);
                    Texture2D texture = new Texture2D(2, 2);
                    texture.LoadImage(fileData);
                    LoadedBackgroundShapes.Add(texture);
                }
            }
        }
        private bool IsImageFile(string filePath)
        {
            // Lowercasing makes the extension match case-insensitive, so .PNG is accepted.
            string ext = Path.GetExtension(filePath).ToLower();
            return ext == ".png" || ext == ".jpg" || ext == ".jpeg" || ext == ".bmp" || ext == ".gif";
        }
    } 
}
