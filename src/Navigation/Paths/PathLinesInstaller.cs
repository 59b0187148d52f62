/*
 * Binds a pool of PathLine instances made from the prefab, with five created up front under a
 * "PathLines" transform group. It also binds a single PathLinePoolHolder that NonLazy creates at
 * container startup rather than on first request.
 */
using ModestTree;
using UnityEngine;
using Zenject;

namespace Navigation.Paths
{
	[CreateAssetMenu(menuName = "SELROZO/Installers/PathLinesInstaller", fileName = "PathLinesInstaller")]
	public class PathLinesInstaller : ScriptableObjectInstaller
	{
		public PathLine prefab;

		private void OnValidate() =>
			Assert.IsNotNull(prefab);

		public override void InstallBindings()
		{
			Container.BindMemoryPool<PathLine, PathLine.Pool>()
				.WithInitialSize(5)
				.FromComponentInNewPrefab(prefab)
				.UnderTransformGroup("PathLines");
			
			Container.Bind<PathLinePoolHolder>().AsSingle().NonLazy();
		}
	}
}
