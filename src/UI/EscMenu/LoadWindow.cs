/*
 * A load-game window that lists saves through SaveDisplayerWindow. When the load button is
 * pressed, it closes itself and passes the selected save's directory and info to the injected
 * SaveValidator.
 */
using Core.Configs;
using DG.Tweening;
using MapEssentials;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Sequence = DG.Tweening.Sequence;

namespace UI.EscMenu
{
    public class LoadWindow : SaveDisplayerWindow
    {
        [SerializeField] private Button loadButton;
        
        [Inject] private SaveValidator _saveValidator;
        
        protected override LoadSaveElement LoadSavePanelElementPrefab => SaveUIConfig.LoadPanelElement;

        protected override void Awake()
        {
            base.Awake();
            loadButton.onClick.AddListener(Load);
        }

        private void Load()
        {
            // Pressing load with no save selected does nothing.
            if (!toggleGroup.AnyTogglesOn())
                return;
            LoadSaveElement loadSaveElement = toggleGroup.GetFirstActiveToggle().GetComponent<LoadSaveElement>();
            LoadPath(loadSaveElement.DirPath, loadSaveElement.SaveInfoData);
        }

        /// <summary>
        /// MenuCanvas also calls this directly to continue the last played map, bypassing the list
        /// selection.
        /// </summary>
        public void LoadPath(string path, SaveInfo saveInfo)
        {
            CloseWindow();
            _saveValidator.Run(path, saveInfo);
        }
    }
}
