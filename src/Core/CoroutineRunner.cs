/*
 * Runs a coroutine on a new GameObject marked DontDestroyOnLoad, so it keeps running across scene
 * loads. That object is destroyed once the coroutine has finished.
 */
using System.Collections;
using UnityEngine;

namespace Core
{
	public class CoroutineRunner : MonoBehaviour
	{
		public static void StartGlobalCoroutine(IEnumerator coroutine)
		{
			CoroutineRunner component = new GameObject("Global-Coroutine").AddComponent<CoroutineRunner>();
			DontDestroyOnLoad(component);
			component.StartCoroutine(DoCoroutine(coroutine, component));
		}

		private static IEnumerator DoCoroutine(IEnumerator coroutine, CoroutineRunner component)
		{
			yield return coroutine;
			Destroy(component.gameObject);
		}
	}
}
