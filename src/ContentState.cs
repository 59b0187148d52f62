/*
 * Holds the lock flag for one piece of content, keyed by a string id. Unity and Json.NET both
 * serialize the private fields, while the read-only properties are left out of JSON.
 */
using System;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;

/// <summary> Locked content class </summary>
[Serializable]
public class ContentState
{
    [SerializeField] [JsonProperty] private string id;
    [SerializeField] [JsonProperty] private bool unlocked;

    [JsonIgnore]
    public string Id => id;
    [JsonIgnore]
    public bool Unlocked => unlocked;

    public ContentState()
    {
        
    }
    
    /// <summary>
    /// New entries always start locked.
    /// </summary>
    public ContentState(string id)
    {
        this.id = id;
        unlocked = false;
    }

    /// <summary>
    /// Copies the id and the flag, so later Lock or Unlock calls on the copy leave the source
    /// untouched.
    /// </summary>
    public ContentState(ContentState contentState)
    {
        id = contentState.id;
        unlocked = contentState.unlocked;
    }

    public void Unlock()
    {
        unlocked = true;
    }
    
    public void Lock()
    {
        unlocked = false;
    }
}
