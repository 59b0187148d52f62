/*
 * Base for the work snapshots: it stores the work's Progress and a public list of assigned
 * workers. Derived snapshots pass the live work to the protected constructor so that Progress is
 * copied.
 */
using System.Collections.Generic;
using Gameplay.Units.Player.Workers.WorkSystem;
using Newtonsoft.Json;
using Serialization.Data.Citizens;

public abstract class WorkSerializedInfo
{
    [JsonProperty] public List<CharacterSerializedInfo> AssignedWorkers;
    [JsonProperty] public float Progress { get; private set; }

    protected WorkSerializedInfo()
    {
    }

    /// <summary>
    /// Only Progress is copied here; neither constructor sets AssignedWorkers.
    /// </summary>
    protected WorkSerializedInfo(WorkBase work)
    {
        Progress = work.Progress;
    }
}
