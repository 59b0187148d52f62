/*
 * Base for scriptable objects persisted under a string id, with subclasses doing the write in
 * OnSave. Save refuses a null or empty id and logs an error instead. Existence checks list the
 * .asset files in a directory resolved against the folder above Application.dataPath, then compare
 * each file name with the id.
 */
using System.IO;
using JetBrains.Annotations; 
using Newtonsoft.Json;
using UnityEngine;

public abstract class SaveableScriptableObject : ScriptableObject
{
    private const string ErrorText = "Id is NULL, or the same as existing one";

    [SerializeField] [JsonProperty(Order = -2)]
    protected string id;

    [SerializeField, HideInInspector] protected string directoryToSaveScriptableObj;

    /// <summary>
    /// Refilled on every existence check instead of cached between calls.
    /// </summary>
    [JsonIgnore] private string[] _scriptableObjFilePaths;

    [JsonIgnore] public string Id => id;

    public abstract void OnSave();

    private bool IsIdNotValidated()
    {
        return IsIdNullOrEmpty() || IsIdExists();
    }

    protected virtual void Awake()
    {
    }

    private void SaveFileName()
    {
    }

    private bool IsIdExists()
    {
        // An id equal to the asset's own name counts as free, so an object never clashes with its
        // own file.
        if (id == name) return false;

        if (IfFileNameExists()) return true;

        return false;
    }

    private bool IfFileNameExists()
    {
        _scriptableObjFilePaths = Directory.GetFiles(GetAppDataPath(directoryToSaveScriptableObj), "*.asset");

        foreach (var path in _scriptableObjFilePaths)
        {
            if (Path.GetFileNameWithoutExtension(path) == id) return true;
        }

        return false;
    }

    public bool IsIdNullOrEmpty()
    {
        return string.IsNullOrEmpty(id);
    }

    public void Save()
    {
        if (IsIdNullOrEmpty())
        {
            Debug.LogError(ErrorText);
            return;
        }

        OnSave();
    }

    public bool IsNotSaved()
    {
        // True when no .asset file in the save directory is named after the id.
        return !IfFileNameExists();
    }

    private string GetAppDataPath(string pathWithAssetPrefix)
    {
        // If there is no directory name, an empty string is used, so the path becomes the save
        // directory alone.
        return Path.Combine(Path.GetDirectoryName(Application.dataPath) ?? "", pathWithAssetPrefix);
    }
}
