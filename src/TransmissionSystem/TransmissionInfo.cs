using UnityEngine;

namespace TransmissionSystem
{
/// <summary>
/// A queued transmission request. SpeakerTransform may be null.
/// </summary>
public readonly struct TransmissionInfo
{
    public string Id { get; }
    public Transform SpeakerTransform { get; }

    public TransmissionInfo(string id, Transform speakerTransform)
    {
        Id = id;
        SpeakerTransform = speakerTransform;
    }
}
}
