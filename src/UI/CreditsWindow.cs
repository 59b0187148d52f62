/*
 * Fills a scrolling credits list from one localised text, one row per line, rebuilding it each
 * time the panel is shown. While the panel is open, keyboard input goes to the credits controller;
 * closing switches back to the empty controller before the base close runs.
 */
using System;
using GameInput;
using ModestTree;
using UI.EscMenu;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace UI
{
    public class CreditsWindow : MenuPanel
    {
        [SerializeField] private CreditsTextLine creditsTextLinePrefab;
        [SerializeField] private Transform contentParent;
        [SerializeField] private Scrollbar scrollbar;

        private KeyboardControllersManager _keyboardControllersManager;
        
        private const string CreditsTextKey = "credits_text";
        
        
        [Inject]
        public void Construct(KeyboardControllersManager keyboardControllersManager)
        {
            _keyboardControllersManager = keyboardControllersManager;
        }
        public override void ShowPanel(Action onCloseCallback)
        {
            base.ShowPanel(onCloseCallback);

            // Rows are cleared before rebuilding, so opening the panel repeatedly does not pile up
            // duplicate rows.
            ClearCredits();
            SetupCredits();
            
            // Resets the scroll position to value 1, so each opening starts from the same end of
            // the list.
            scrollbar.value = 1f;
            
            _keyboardControllersManager.SetKeyboardController<CreditsKeyboardController>();
        }

        public override void CloseWindow()
        {
            _keyboardControllersManager.SetKeyboardController<EmptyKeyboardController>();
            base.CloseWindow();
        }

        private void SetupCredits()
        {
            // Splits on '\n' only. Empty lines are kept, because they become spacer rows.
            string[] lines = Language.LEManager.Get(CreditsTextKey, false).Split('\n', StringSplitOptions.None);
            foreach (var line in lines)
            {
                CreditsTextLine creditsTextLine = CreateCreditsTextLine();
                // An empty line gives a spacer; a line whose trimmed text ends with ':' becomes a
                // role heading with every colon removed, e.g. "Art:" shows "Art"; anything else is
                // a name.
                if (line.IsEmpty())
                {
                    creditsTextLine.SetSpan();
                }
                else if (line.Trim().EndsWith(":"))
                {
                    string position = line.Replace(":", "");
                    creditsTextLine.SetPosition(position);
                }
                else
                {
                    creditsTextLine.SetFirstLastName(line);
                }
            }
            
            // An extra spacer is added after the last line.
            var creditsTextEnd = CreateCreditsTextLine();
            creditsTextEnd.SetSpan();
        }

        private CreditsTextLine CreateCreditsTextLine()
        {
            // The row is instantiated keeping its world position, so its scale can come out wrong
            // under the parent; the next line resets it to one.
            var creditsTextLine = Instantiate(creditsTextLinePrefab, contentParent, true);
            creditsTextLine.transform.localScale = Vector3.one;

            creditsTextLine.Clear();

            return creditsTextLine;
        }

        private void ClearCredits()
        {
            // Starts at index 1, so the first child of contentParent is kept. Destroy is deferred
            // to the end of the frame, so childCount does not shrink while this loop runs.
            for (int i = 1; i < contentParent.transform.childCount; i++)
            {
                Destroy(contentParent.transform.GetChild(i).gameObject);
            }
        }
    }
}
