/*
 * Builds one input-tip row: a directive name followed by key and mouse icons joined by plus
 * separators, all taken from pools. SetupDirective first returns every previously spawned piece to
 * its pool. It then places the name and each icon left to right by hand, using
 * _totalDirectiveWidth as a running x position that each piece reads and then grows by its own
 * width. The directive's own rect is finally set to that total. Constant keys come first, then the
 * Rewired actions, and each action expands into modifier keys, single keys, an 'or' pair or a
 * mouse icon.
 */
using System.Collections.Generic;
using System.Text;
using ScriptableObjectScripts.InputTips;
using TMPro;
using UnityEngine;
using Utilities.Extensions;
using Zenject;

namespace UI.InputTips
{
    public class VisualTipDirective : MonoBehaviour, IPoolable 
    {
        [SerializeField] private Transform visualTipElementParent;
        [SerializeField] private TextMeshProUGUI directiveText;
        [SerializeField] private RectTransform rectTransform;
        
        /// <summary>
        /// Everything spawned for the current layout, kept so ClearDirective can give it back to
        /// the pools.
        /// </summary>
        private readonly List<VisualTipElement> _spawnedElements = new List<VisualTipElement>();
        private readonly List<UISeparator> _spawnedSeparators = new List<UISeparator>();
        private VisualTipElement.Pool _visualTipElementPool;
        private UISeparator.Pool _uiSeparatorPool;
        /// <summary>
        /// Extra width added to the name text to leave a gap before the first icon.
        /// </summary>
        private const float TextAndElementsSpan = 35f;
        /// <summary>
        /// Running x position for the next piece, reset to 0 only by ClearDirective.
        /// </summary>
        private float _totalDirectiveWidth;

        public RectTransform RectTransform => rectTransform;

        public class Pool : MonoPoolableMemoryPool<VisualTipDirective> { }
        
        [Inject]
        private void Construct(VisualTipElement.Pool visualTipElementPool, UISeparator.Pool uiSeparatorPool)
        {
            _visualTipElementPool = visualTipElementPool;
            _uiSeparatorPool = uiSeparatorPool;
        }

        public void OnSpawned() { }
        public void OnDespawned() { }
        
        public void SetupDirective(InputTipDirective inputTipDirective)
        {
            // Clearing must come first, or the old icons stay on screen and the new ones start
            // after the previous row's width.
            ClearDirective();
            AggregatedDirective aggregatedDirective = inputTipDirective.GetAggregatedDirective();
            SetName(aggregatedDirective);
            
            for (int i = 0; i < aggregatedDirective.ConstantKeys.Length; i++)
            {
                SpawnVisualTipElement(aggregatedDirective.ConstantKeys[i]);
                if (i != aggregatedDirective.ConstantKeys.Length - 1)
                {
                    SpawnUISeparator();
                }
            }

            // One separator joins the constant-key block to the Rewired block; inside each block,
            // separators go only between items and never after the last one.
            if (aggregatedDirective.ConstantKeys.Length != 0)
            {
                SpawnUISeparator();
            }

            for (int i = 0; i < aggregatedDirective.RewiredActions.Length; i++)
            {
                SpawnVisualTipElement(aggregatedDirective.RewiredActions[i]);
                if (i != aggregatedDirective.RewiredActions.Length - 1)
                {
                    SpawnUISeparator();          
                }
            }
            
            ChangeRectWidth();
        }

        /// <summary>
        /// Breaks a long name into two lines, preferring a space and trying a slash only when no
        /// space split happened. The text box is then sized to the rendered width of its longest
        /// line, chosen by character count, plus TextAndElementsSpan.
        /// </summary>
        private void SetName(AggregatedDirective aggregatedDirective)
        {
            string name = aggregatedDirective.Name;
            bool isSpaceSplitted = false;
            bool isSlashSplitted = false;
            name = SplitNameBySubstring(name, " ", false, ref isSpaceSplitted);

            if (!isSpaceSplitted)
            {
                name = SplitNameBySubstring(name, "/", true, ref isSlashSplitted);
            }
            
            directiveText.text = name;
            
            if (!isSpaceSplitted && !isSlashSplitted)
            {
                float length = directiveText.GetPreferredValues(name).x;
                directiveText.rectTransform.SetWidthX(length + TextAndElementsSpan);            
            }
            else
            {
                string longestWord = GetBiggestWord(name);
                float length = directiveText.GetPreferredValues(longestWord).x;
                directiveText.rectTransform.SetWidthX(length + TextAndElementsSpan);            
            }
            
            // The name fills the start of the row, so the icons begin after its width.
            _totalDirectiveWidth += directiveText.rectTransform.rect.width;
        }

        /// <summary>
        /// Only names longer than 10 characters are split, and only once. The split point is the
        /// last match before index 10, or the first match when there is none, and a match at index
        /// 0 counts as none. A space is replaced by a newline, while a slash is kept and a newline
        /// is inserted after it. For example, 'Rotate building left' has spaces at 6 and 15 and
        /// becomes 'Rotate\nbuilding left'; 'Zoom/Scroll/Pan' has slashes at 4 and 11 and becomes
        /// 'Zoom/\nScroll/Pan'.
        /// </summary>
        private string SplitNameBySubstring(string dirText, string substring, bool shouldInsert, ref bool isSplitted)
        {
            isSplitted = false;
            if (dirText.Length > 10)
            {
                List<int> indexes = dirText.AllIndexesOf(substring);
                if (indexes.Count > 0)
                {
                    int indexToSplit = 0;
                    foreach (int index in indexes)
                    {
                        if (index < 10)
                        {
                            indexToSplit = index;
                        }
                    }
                
                    indexToSplit = indexToSplit == 0 ? indexes[0] : indexToSplit;
                    StringBuilder newDirText = new StringBuilder(dirText);
                    directiveText.text = dirText;
                    if (shouldInsert)
                    {
                        newDirText.Insert(indexToSplit + 1, '\n');
                    }
                    else
                    {
                        newDirText[indexToSplit] = '\n';
                    }
                    dirText = newDirText.ToString();
                    isSplitted = true;
                }
            }

            return dirText;
        }

        /// <summary>
        /// Returns the line with the most characters; the first line wins a tie.
        /// </summary>
        private string GetBiggestWord(string tipName)
        {
            string[] allWords = tipName.Split('\n');
            string longestWord = allWords[0];
            foreach (string word in allWords)
            {
                if (word.Length > longestWord.Length)
                {
                    longestWord = word;
                }
            }

            return longestWord;
        }

        private void SpawnVisualTipElement(KeyCode keyCode)
        {
            VisualTipElement visualTipElement = SpawnVisualTipElement();
            visualTipElement.SetupElement(keyCode);
            SetPositionToVisualTip(visualTipElement);
        }

        /// <summary>
        /// An optional extra mouse icon comes first, followed by a separator. The action is then
        /// drawn as a mouse icon or, for keyboard, as one 'or' pair element. Otherwise, for each
        /// key combination it draws Ctrl, Shift and Alt icons in that order, each followed by a
        /// separator, then the key, with a separator between combinations. When neither mouse nor
        /// keyboard is used, nothing more is added.
        /// </summary>
        private void SpawnVisualTipElement(AggregatedRewiredInfo aggregatedRewiredInfo)
        {
            if (aggregatedRewiredInfo.ShouldShowAdditionalMouse)
            {
                VisualTipElement mouseElement = SpawnVisualTipElement();
                mouseElement.SetupElementAsAdditionalMouse(aggregatedRewiredInfo);
                SetPositionToVisualTip(mouseElement);
                SpawnUISeparator();
            }
            
            if (aggregatedRewiredInfo.UseMouse)
            {
                VisualTipElement visualTipElement = SpawnVisualTipElement();
                visualTipElement.SetMouse(aggregatedRewiredInfo);               
                SetPositionToVisualTip(visualTipElement);
            } 
            else if (aggregatedRewiredInfo.UseKeyboard)
            {   
                if (aggregatedRewiredInfo.IsTwoButtonsDirective)
                {
                    VisualTipElement visual = SpawnVisualTipElement();
                    visual.SetTwoKeysOr(aggregatedRewiredInfo);
                    SetPositionToVisualTip(visual);
                }
                else
                {
                    for (int i = 0; i < aggregatedRewiredInfo.KeyCombinationInfos.Length; i++)
                    {
                        KeyCombinationInfo keyCombination = aggregatedRewiredInfo.KeyCombinationInfos[i];
                        if (keyCombination.UseControl)
                        {
                            VisualTipElement visualControl = SpawnVisualTipElement();
                            visualControl.SetKey(KeyCode.LeftControl);
                            SetPositionToVisualTip(visualControl);
                            SpawnUISeparator();
                        }
                    
                        if (keyCombination.UseShift)
                        {
                            VisualTipElement visualShift = SpawnVisualTipElement();
                            visualShift.SetKey(KeyCode.LeftShift);
                            SetPositionToVisualTip(visualShift);
                            SpawnUISeparator();
                        }
                    
                        if (keyCombination.UseAlt)
                        {
                            VisualTipElement visualAlt = SpawnVisualTipElement();
                            visualAlt.SetKey(KeyCode.LeftAlt);
                            SetPositionToVisualTip(visualAlt);
                            SpawnUISeparator();
                        }
                    
                        VisualTipElement visual = SpawnVisualTipElement();
                        visual.SetKey(keyCombination.Key);
                        SetPositionToVisualTip(visual);
                        if (i != aggregatedRewiredInfo.KeyCombinationInfos.Length - 1)
                        {
                            SpawnUISeparator();
                        }
                    }
                }
                
            }
        }

        /// <summary>
        /// Reparenting a pooled object keeps its world scale, which changes the local scale, so the
        /// local scale is reset. The element is also recorded so ClearDirective can despawn it.
        /// </summary>
        private VisualTipElement SpawnVisualTipElement()
        {
            VisualTipElement element = _visualTipElementPool.Spawn();
            element.transform.SetParent(visualTipElementParent);
            element.transform.localScale = Vector3.one;
            _spawnedElements.Add(element);
            return element;
        }

        /// <summary>
        /// Must run after the element's setup method, because that setup sets the width read here.
        /// An element marked empty has zero width and does not move the running position.
        /// </summary>
        private void SetPositionToVisualTip(VisualTipElement visualTipElement)
        {
            visualTipElement.RectTransform.anchoredPosition = new Vector2(_totalDirectiveWidth, 0);
            _totalDirectiveWidth += visualTipElement.RectTransform.rect.width;
        }
        
        /// <summary>
        /// Every separator is a plus, placed and added to the running width the same way as an
        /// element.
        /// </summary>
        private void SpawnUISeparator()
        {
            UISeparator separator = _uiSeparatorPool.Spawn();
            separator.SetSeparator(UISeparatorType.Plus);
            separator.transform.SetParent(visualTipElementParent);
            separator.transform.localScale = Vector3.one;
            _spawnedSeparators.Add(separator);
            separator.RectTransform.anchoredPosition = new Vector2(_totalDirectiveWidth, 0);
            _totalDirectiveWidth += separator.RectTransform.rect.width;
        }
        
        private void ClearDirective()
        {
            foreach (VisualTipElement visualTipElement in _spawnedElements)
            {
                _visualTipElementPool.Despawn(visualTipElement);
            }

            foreach (UISeparator uiSeparator in _spawnedSeparators)
            {
                _uiSeparatorPool.Despawn(uiSeparator);
            }
            _spawnedElements.Clear();
            _spawnedSeparators.Clear();
            _totalDirectiveWidth = 0;
        }

        /// <summary>
        /// Sets the row's rect to the total width reached by the last placed piece.
        /// </summary>
        public void ChangeRectWidth()
        {
            rectTransform.SetWidthX(_totalDirectiveWidth);
        }
    }
}
