using UnityEngine;
using UnityEngine.SceneManagement;
using Utilities.Extensions;

/// <summary>
/// Scene component of the publisher-follow prompt, which the splash screen loads until the prompt has
/// been shown once: it records that it was shown and goes on to the next scene in build order, the menu.
/// The splash screen holds a checker too; that one stays put.
/// </summary>
public class FollowPublisherChecker : MonoBehaviour
{
    private void Start()
    {
        if (SceneManager.GetActiveScene().name != ScenesExtension.PublisherFollowScene)
        {
            return;
        }

        PlayerPrefsExtension.SetBool("prefs_follow_publisher_prologue", true);
        StartCoroutine(ScenesExtension.LoadNextSceneAsync());
    }
}
