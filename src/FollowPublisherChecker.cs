using UnityEngine;

/// <summary>
/// Scene component of the publisher-follow prompt; the scenes only reference it.
/// </summary>
public class FollowPublisherChecker : MonoBehaviour
{
}
