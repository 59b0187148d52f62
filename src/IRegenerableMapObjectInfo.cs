/*
 * Read-only ID, start transform and current scale of a regenerable object.
 */
using UnityEngine;

public interface IRegenerableMapObjectInfo
{
    long ID { get; }
    Quaternion StartRotation { get; }
    Vector3 StartPosition { get; }
    Vector3 StartLocalScale { get; }
    Vector3 CurrentLocalScale { get; }
}
