using Controllers.Weather;
using Expedition;
using JutsuGamesConfig.Runtime;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests
{
    [Collection("Engine")]
    public class InstallerTests
    {
        private class ConfigUser : MonoBehaviour
        {
            [Inject] public ExpeditionConfig Expedition;
            [Inject] public WeatherConfig Weather;
        }

        [Fact]
        public void SceneObjectsGetTheRegisteredConfigs()
        {
            var expedition = ScriptableObject.CreateInstance<ExpeditionConfig>();
            Configs.Register(expedition);
            WeatherConfig weather = Configs.GetConfig<WeatherConfig>();
            var scene = new GameObject("scene");
            var user = new GameObject("user").AddComponent<ConfigUser>();
            try
            {
                var context = scene.AddComponent<SceneContext>();
                context.Installers.Add(scene.AddComponent<SortedMonoInstaller>());
                context.Run();

                Assert.Same(expedition, user.Expedition);
                Assert.Same(weather, user.Weather);
                Assert.Same(expedition, context.Container.Resolve<ExpeditionConfig>());
            }
            finally
            {
                Object.DestroyImmediate(scene);
                Object.DestroyImmediate(user.gameObject);
                Object.DestroyImmediate(expedition);
            }
        }
    }
}
