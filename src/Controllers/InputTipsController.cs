/*
 * Keeps the tip data assigned in the Inspector, looks it up by id, and passes show and hide
 * requests to the injected canvas. It remembers which tip is on screen so that a hide call for
 * another id does nothing, and so that a change of keybindings can send the same tip again. The
 * block flag is passed along with every show call. Injection has to run Construct before
 * ShowInputTip is called, because Construct builds the lookup table.
 */
using System.Collections.Generic;
using ScriptableObjectScripts.InputTips;
using Settings;
using UI.InputTips;
using UnityEngine;
using Zenject;

namespace Controllers
{
    public class InputTipsController : MonoBehaviour
    {
        [SerializeField]
        private InputTipData[] inputTipDataCollection;

        private Dictionary<InputTipDataId, InputTipData> _inputTipDataDict;
        private InputTipsCanvas                          _inputTipsCanvas;
        private InputTipDataId                           _currentTip  = InputTipDataId.None;
        private bool                                     _blockInputTips;

        [Inject]
        private void Construct(InputTipsCanvas inputTipsCanvas)
        {
            _inputTipsCanvas = inputTipsCanvas;

            _inputTipDataDict = new Dictionary<InputTipDataId, InputTipData>();
            _blockInputTips   = false;

            foreach (InputTipData inputTipData in inputTipDataCollection)
            {
                // Dictionary.Add throws on a repeated key, so every entry in the array needs its
                // own Id.
                _inputTipDataDict.Add(inputTipData.Id, inputTipData);
            }

            GameSettings.Instance.OnKeybindingsChanged += HandleKeybindingsChanged;
        }

        private void OnDestroy() =>
            GameSettings.Instance.OnKeybindingsChanged -= HandleKeybindingsChanged;

        public void BlockInputTips(bool block = true)
        {
            _blockInputTips = block;

            // Clearing the block while a tip is on screen asks the canvas to show its current tip
            // again.
            if (block == false && _currentTip != InputTipDataId.None)
            {
                _inputTipsCanvas.ShowCurrentInputTip(false);
            }
        }

        public void ShowInputTip(InputTipDataId inputTipDataId)
        {
            // The indexer throws KeyNotFoundException for an id that has no entry in the array.
            InputTipData inputTipData = _inputTipDataDict[inputTipDataId];

            _inputTipsCanvas.ShowInputTip(inputTipData, _blockInputTips);

            _currentTip = inputTipDataId;
        }

        public void HideInputTip(InputTipDataId inputTipDataId)
        {
            // The hide only happens when the id matches the current tip, so a late hide for an
            // older tip leaves the newer one showing.
            if (_currentTip == inputTipDataId)
            {
                _inputTipsCanvas.HideCurrentInputTip(false);

                _currentTip = InputTipDataId.None;
            }
        }

        private void HandleKeybindingsChanged()
        {
            if (_currentTip != InputTipDataId.None)
            {
                // The current tip's data is sent to the canvas again, so it is rebuilt after the
                // bindings change.
                ShowInputTip(_currentTip);
            }
        }
    }
}
