// Stand-in for Zenject's SceneContext: a scene's context, run with ProjectContext's container as its parent.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenject
{
    public class SceneContext : Context
    {
        public event Action PostResolve;

        // Host entry point: fill Installers / ScriptableObjectInstallers, then call Run(); it runs ProjectContext.Instance first if needed.
        public void Run()
        {
            var project = ProjectContext.Instance;
            project.Run();
            Run(project.Container);
            PostResolve?.Invoke();
        }

        // Every root GameObject of the scene, that is every root not kept with DontDestroyOnLoad.
        protected override IEnumerable<GameObject> GetRoots()
        {
            return Transform.Roots.Where(t => t != null && !t.gameObject.DontDestroy).Select(t => t.gameObject).ToList();
        }
    }
}
