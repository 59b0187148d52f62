// Stand-in for Zenject's ProjectContext: the root context whose container is the parent of every scene's container.
using UnityEngine;

namespace Zenject
{
    public class ProjectContext : Context
    {
        private static ProjectContext _instance;

        // Host entry point: add the project installers to ProjectContext.Instance.Installers / ScriptableObjectInstallers, then call Run().
        public static ProjectContext Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("ProjectContext").AddComponent<ProjectContext>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        public void Run()
        {
            Run(null);
        }
    }
}
