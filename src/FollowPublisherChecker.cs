using UnityEngine;
using Utilities.Extensions;

/// <summary>
/// Scene component of the publisher-follow prompt, which the splash screen loads until the prompt has
/// been shown once: it records that it was shown and goes on to the next scene in build order, the menu.
/// </summary>
public class FollowPublisherChecker : MonoBehaviour
{
    private void Start()
    {
        PlayerPrefsExtension.SetBool("prefs_follow_publisher_prologue", true);
        StartCoroutine(ScenesExtension.LoadNextSceneAsync());
    }
}
