// Stand-in for Unity's Scene: a registered scene, found by its build index.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(int buildIndex)
        {
            this.buildIndex = buildIndex;
        }

        public int buildIndex { get; }
        public string name => SceneManager.NameOf(buildIndex);
        public bool isLoaded => buildIndex >= 0 && SceneManager.GetActiveScene().buildIndex == buildIndex;

        /// <summary>The root objects of the loaded scene, without those kept by DontDestroyOnLoad.</summary>
        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            if (isLoaded)
            {
                foreach (Transform root in Transform.Roots)
                {
                    if (root != null && !root.gameObject.DontDestroy)
                    {
                        roots.Add(root.gameObject);
                    }
                }
            }

            return roots.ToArray();
        }
    }
}
