/*
 * A settings view for previewing and applying a language from a dropdown. On enable it rebuilds
 * the options from the language files that LEManager finds, labels them with display names from
 * _LanguageList.txt, and selects the current language. Picking an entry switches the language at
 * once as a preview; Apply passes true as an extra argument and makes the choice the new baseline,
 * Back restores the baseline if the choice differs, and Reset previews the default language
 * without firing the dropdown listener.
 */
using System.Collections.Generic;
using System.IO;
using Language;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LanguageSelectionView : MonoBehaviour
{
	[SerializeField] private TMP_Dropdown dropdown;
	[SerializeField] private Button applyButton;
	[SerializeField] private Button resetButton;
	[SerializeField] private Button backButton;
	
	private readonly List<string> _languageOptionKeys = new List<string>();
	private readonly Dictionary<string, string> _langDictionary = new Dictionary<string, string>();
	private string _previousLanguage;
	private string _currentLanguage;
	
	private void Awake()
	{
		dropdown.onValueChanged.AddListener(ChangeLanguage);
		applyButton.onClick.AddListener(OnApply);
		resetButton.onClick.AddListener(OnReset);
		backButton.onClick.AddListener(OnBack);
	}

	private void OnEnable()
	{
		_currentLanguage = LEManager.Instance.CurrentLocSet;
		_previousLanguage = _currentLanguage;
		InitDropDown();
		// FindIndex returns -1 when the current language is not among the options.
		dropdown.SetValueWithoutNotify(_languageOptionKeys.FindIndex(x => x == _currentLanguage));
	}

	private void InitDropDown()
	{
		_languageOptionKeys.Clear();
		dropdown.options.Clear();
		_langDictionary.Clear();
		
		// Get language names from language list file
		var lines = File.ReadAllLines(Path.Combine(LEManager.LOC_PATH, "_LanguageList.txt"));
		foreach (var line in lines)
		{
			// Each line must read "fileName,displayName"; a line without a comma throws on index
			// 1, and a repeated file name throws on Add.
			var fileNameAndLangName = line.Split(',');
			_langDictionary.Add(fileNameAndLangName[0], fileNameAndLangName[1]);
		}
		
		// Get language file names that exists in folder
		var langFileNames = LEManager.GetAllLanguageFileNames();
		for (var i = 0; i < langFileNames.Count; i++)
		{
			var langFileName = langFileNames[i];
			var langName = GetLanguageName(langFileName);
			// GetLanguageName falls back to the file name, so only an empty file name is left out.
			if (!string.IsNullOrEmpty(langName))
			{
				_languageOptionKeys.Add(langFileName);
				dropdown.options.Add(new TMP_Dropdown.OptionData(langName));
			}
		}
	}

	private string GetLanguageName(string langFileName)
	{
		// if language file not enlisted in list - returns file name:
		return !_langDictionary.ContainsKey(langFileName) ? langFileName : _langDictionary[langFileName];
	}

	private void ChangeLanguage(int arg0)
	{
		// _languageOptionKeys and dropdown.options are filled together, so the dropdown index maps
		// straight to a file name.
		_currentLanguage = _languageOptionKeys[arg0];
		LEManager.Instance.ForceCurrentLocSet(_currentLanguage);
		applyButton.interactable = true;
	}

	private void OnApply()
	{
		LEManager.Instance.ForceCurrentLocSet(_currentLanguage, true);
		_previousLanguage = _currentLanguage;
	}

	private void OnBack()
	{
		if (_previousLanguage != _currentLanguage)
		{
			LEManager.Instance.ForceCurrentLocSet(_previousLanguage);
		}
	}

	private void OnReset()
	{
		_currentLanguage = LanguageGetter.GetDefaultLanguage();
		LEManager.Instance.ForceCurrentLocSet(_currentLanguage);
		// The default is only previewed; Back reverts it unless Apply is pressed first.
		dropdown.SetValueWithoutNotify(_languageOptionKeys.FindIndex(x => x == _currentLanguage));
	}
}
