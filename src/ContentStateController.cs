/*
 * Keeps a Json.NET-serialized list of ContentState copies and lets callers look them up, lock them
 * and unlock them by id. Each lookup scans the list linearly. ValidateMissingContent adds entries
 * that a loaded list lacks, and each lock or unlock raises OnContentStateChanged.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class ContentStateController
{
    /// <summary>
    /// Stays null after the parameterless constructor until OverrideList or deserialization fills
    /// it; members that read it throw until then.
    /// </summary>
    [JsonProperty] private List<ContentState> _contentStatesList;

    [JsonIgnore]
    public int ContentStatesCount => _contentStatesList.Count;

    public event Action<ContentState> OnContentStateChanged;

    public ContentStateController()
    {
        
    }
    
    /// <summary>
    /// Adds copies only for ids that are not yet present, so existing entries keep their flags. For
    /// example, saved {a unlocked} plus init {a, b} gives a still unlocked and b copied as given.
    /// </summary>
    public void ValidateMissingContent(IEnumerable<ContentState> initList)
    {
        foreach (var initState in initList)
        {
            if (_contentStatesList.Exists(x => x.Id == initState.Id))
                continue;
            
            _contentStatesList.Add(new ContentState(initState));
        }
    }

    public ContentStateController(IEnumerable<ContentState> initList)
    {
        Init(initList);
    }

    private void Init(IEnumerable<ContentState> initList)
    {
        // Fills the list only when none exists yet.
        if (_contentStatesList != null)
            return;

        OverrideList(initList);
    }

    /// <summary>
    /// Replaces the whole list with copies, discarding every existing flag.
    /// </summary>
    public void OverrideList(IEnumerable<ContentState> currentContentStates)
    {
        _contentStatesList = new List<ContentState>();
        foreach (var contentState in currentContentStates)
        {
            _contentStatesList.Add(new ContentState(contentState));
        }
    }

    public ContentState GetContentByIndex(int index)
    {
        return _contentStatesList[index];
    }
    
    [CanBeNull]
    private ContentState GetContentById(string id)
    {
        // With duplicate ids, the first match wins.
        for (int i = 0; i < _contentStatesList.Count; i++)
        {
            var content = _contentStatesList[i];
            if (content.Id == id)
            {
                return content;
            }
        }

        return null;
    }

    public void UnlockContentById(string contentId)
    {
        ChangeContentState(true, contentId);
    }
    
    public void LockContentById(string contentId)
    {
        ChangeContentState(false, contentId);
    }

    public bool IsContentUnlocked(string contentId)
    {
        var content = GetContentById(contentId);
        if (content != null)
        {
            return content.Unlocked;
        }

        // For an unknown id, logs an error and reports the content as locked.
        Debug.LogError($"There is no: {contentId} on the content list");
        return false;
    }

    private void ChangeContentState(bool unlock, string contentId)
    {
        var content = GetContentById(contentId);
        // Unknown ids are ignored silently and raise no event.
        if (content == null)
        {
            return;
        }

        if (unlock)
        {
            content.Unlock();
        }
        else
        {
            content.Lock();
        }
        
        // Fires even when the flag already had the requested value.
        OnContentStateChanged?.Invoke(content);
    }
}
