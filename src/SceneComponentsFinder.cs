/*
 * Collects components of type T from each root object of the active scene and its descendants, and
 * includes inactive ones by default.
 */
using System.Collections.Generic;
using UnityEngine;

// Methods for find components on scene.
public static class SceneComponentsFinder
{
    // Get objects with componenet.
    public static List<T> GetObjectsWithComponent<T>(bool includeInactive = true)
    {
        var foundObjects = new List<T>();

        var currenScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
        var rootGameObjects = currenScene.GetRootGameObjects();

        foreach (var rootGameObject in rootGameObjects)
        {
            // Includes the root's own components; objects in other loaded scenes are not searched.
            var EnvironmentComponents = rootGameObject.transform.GetComponentsInChildren<T>(includeInactive);
            foreach (var environmentComponent in EnvironmentComponents)
            {
                foundObjects.Add(environmentComponent);
            }
        }

        return foundObjects;
    }
}
