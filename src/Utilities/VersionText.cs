/*
 * Shows the application version in a TextMeshPro label and appends CheatSymbol once cheats are
 * enabled. That state is recorded in the static CheatsEnabled flag, which other code can read.
 * Handlers are attached to static events in Awake and detached in OnDestroy. The game-start
 * handler is attached only when the game scene is active at Awake.
 */
using Gameplay.Core;
using Commands;
using ModestTree;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using ZenjectExtensions.Installers;

namespace Utilities
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class VersionText : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _textMesh;

        public static bool CheatsEnabled { get; private set; }
        public const string CheatSymbol = "+";

        private static string Version => Application.version;
        private static string VersionWithCheats => Version + CheatSymbol;

        private void Awake()
        {
            SetVersionLabel(Version);
            CommandsRegistrar.OnCheatsEnabled += MarkVersionWithCheats;

            if (ScenesManager.IsGameSceneActive)
            {
                GameInitializer.OnGameStart += OnGameStart;
            }
        }

        private void OnDestroy()
        {
            CommandsRegistrar.OnCheatsEnabled -= MarkVersionWithCheats;
            if (ScenesManager.IsGameSceneActive)
            {
                GameInitializer.OnGameStart -= OnGameStart;
            }
        }

        private void MarkVersionWithCheats()
        {
            CheatsEnabled = true;
            SetVersionLabel(VersionWithCheats);
        }

        private void SetVersionLabel(string versionText)
        {
            _textMesh.text = versionText;
        }

        private void OnValidate()
        {
            Assert.IsNotNull(_textMesh);
        }

        private void OnGameStart()
        {
            // The flag is cleared at game start; when a save is being loaded, both the label and
            // the flag are restored from the cheat state stored in that save's info.
            CheatsEnabled = false;
            if (SaveHandler.MarkedToLoadSave)
            {
                SaveInfo info = SaveHandler.LoadSaveInfoByDirPath(SaveHandler.GetLastPlayedMapDirectory());
                SetVersionLabel(info.CheatsEnabled ? VersionWithCheats : Version);
                CheatsEnabled=info.CheatsEnabled;
            }
        }
    }
}
