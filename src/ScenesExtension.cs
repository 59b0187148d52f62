/*
 * Coroutines that load a scene asynchronously, hold activation back until loading reaches 0.9, and
 * then allow it. Callers must run them with StartCoroutine.
 */
using System.Collections;
using UnityEngine.SceneManagement;

public static class ScenesExtension
{
    public const string SplashScreenScene = "SplashScreen";
    public const string PublisherFollowScene = "PublisherFollow";
    public const string MainScene = "Main";
    public const string GameScene= "Game";
    
    public static IEnumerator LoadNextSceneAsync()
    {
        var currentActiveSceneBuildIndex = SceneManager.GetActiveScene().buildIndex;
        var newLevel = currentActiveSceneBuildIndex + 1;
        var asyncLoad = SceneManager.LoadSceneAsync(newLevel);

        asyncLoad.allowSceneActivation = false;

        // Unity stops progress at 0.9 while activation is disallowed, so waiting for 1.0 would
        // never end.
        while (asyncLoad.progress < 0.9f)
        {
            yield return null;
        }

        // The coroutine ends here, and activation completes over the following frames.
        asyncLoad.allowSceneActivation = true;
    }

    public static IEnumerator LoadSceneByNameAsync(string sceneName)
    {
        var asyncLoad = SceneManager.LoadSceneAsync(sceneName);

        asyncLoad.allowSceneActivation = false;

        while (asyncLoad.progress < 0.9f)
        {
            yield return null;
        }

        asyncLoad.allowSceneActivation = true;
    }
}
