/*
 * Config asset that holds whether to hide paths and the path width, which defaults to 3.
 */
namespace Navigation.Paths
{
	using JutsuGamesConfig.Runtime;
	using UnityEngine;
		
	[CreateAssetMenu(menuName = "Configs/Navigation/Paths", fileName = "PathsConfig")]
	public class PathsConfig : Config
	{
		public bool hidePath;
		
		public float pathWidth = 3f;
	}
}
