/*
 * Binds every config returned by Configs, plus components instantiated from a prefab list, into
 * its container. AddZenjectBinding must run before InstallBindings, since only instances it has
 * already created get bound; calling it twice creates and binds each prefab twice.
 */
using System.Collections.Generic;
using JutsuGamesConfig.Runtime;
using UnityEngine;
using Zenject;

public class SortedMonoInstaller : MonoInstaller
{
    [SerializeField] MonoBehaviour[] monoBehaviourPrefabs;
    List<MonoBehaviour> _monoBehaviourInstances = new List<MonoBehaviour>();

    public void AddZenjectBinding(Transform parent)
    {
        for (int i = 0; i < monoBehaviourPrefabs.Length; i++)
        {
            var monoInstance = Instantiate(monoBehaviourPrefabs[i], parent);
            monoInstance.gameObject.AddComponent<ZenjectBinding>().Components = new Component[] { monoInstance };
            _monoBehaviourInstances.Add(monoInstance);
        }
    }

    public override void InstallBindings()
    {
        InitConfigs();

        for (int i = 0; i < _monoBehaviourInstances.Count; i++)
        {
            // Each instance is bound under the MonoBehaviour contract, because that is the list's
            // element type.
            Container.BindInstance(_monoBehaviourInstances[i]).NonLazy();
        }
    }

    void InitConfigs()
    {
        var configs = Configs.GetConfigs();
        foreach (var config in configs)
        {
            // Each config is bound to its runtime type and all its interfaces, sharing that one
            // object.
            Container.BindInterfacesAndSelfTo(config.GetType()).FromInstance(config).AsSingle().NonLazy();
        }
    }
}
