/*
 * Shows one renderer set of a unit at a time, picked from the current level of detail and switched
 * whenever the shared LOD signal reports a change. The static signal must be supplied through
 * SetLodController before any instance is enabled, since OnEnable subscribes to it.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Gameplay.Units
{
	public class LodModelSwitcher : MonoBehaviour
	{
		private static Gameplay.LevelOfDetail.OnLodChangeSignal _onLodChangeSignal;
		
		[SerializeField]private LodRenderer[] _renderers = new LodRenderer[4];

		private int _currentModelIdx = -1;
		
		private const int SimpleModelIdx = 0;
		public const int FullModelIdx = 1;

		public static void SetLodController(Gameplay.LevelOfDetail.OnLodChangeSignal onLodChangeSignal)
		{
			_onLodChangeSignal = onLodChangeSignal;
		}
		
		private void Awake()
		{
			LoadModel(FullModelIdx);
		}
		
		private void OnEnable()
		{
			var lodLevel = Gameplay.LevelOfDetail.LodController.CurrentLodLevel;
			var currentModelIdx = GetModelIdxOfLod(lodLevel);
			LoadModel(currentModelIdx);
			
			_onLodChangeSignal.OnLodChange += LoadCorrectLodModel;
		}

		private void OnDisable()
		{
			_onLodChangeSignal.OnLodChange -= LoadCorrectLodModel;
		}

		private void LoadCorrectLodModel(int lodIdx)
		{
			LoadModel(GetModelIdxOfLod(lodIdx));
		}

		private static int GetModelIdxOfLod(int lodLevel)
		{
			// LOD levels 1 and below pick the simple model at index 0; higher levels pick the full
			// model at index 1, so only those two entries of _renderers are chosen here.
			var modelIdx = FullModelIdx;
			if (lodLevel <= 1)
			{
				modelIdx = SimpleModelIdx;
			}

			return modelIdx;
		}

		public void LoadModel(int modelIndex)
		{
			// A disabled switcher keeps whatever model it last showed, which is how
			// DisableSwitching freezes it; repeated requests for the current index do nothing.
			if (!enabled)
			{
				return;
			}
			
			if (_currentModelIdx != modelIndex)
			{
				_currentModelIdx = modelIndex;
				DisableAllRenderers();
				EnableRenderer(_renderers[modelIndex]);
			}
		}

		public void DisableSwitching()
		{
			enabled = false;
		}

		private void ChangeRendererState(LodRenderer lodRenderer, bool state)
		{
			// A GameObject entry wins and is toggled whole; otherwise the main renderer and its
			// extra renderers are toggled, and an entry with neither is skipped.
			if (lodRenderer.obj != null)
			{
				lodRenderer.obj.SetActive(state);
				return;
			}
			
			if (lodRenderer.renderer == null)
			{
				return;
			}

			lodRenderer.renderer.enabled = state;

			foreach (var rend in lodRenderer.renderers)
			{
				rend.enabled = state;
			}
		}

		private void EnableRenderer(LodRenderer lodRenderer)
		{
			ChangeRendererState(lodRenderer, true);
		}

		private void DisableRenderer(LodRenderer lodRenderer)
		{
			ChangeRendererState(lodRenderer, false);
		}

		private void DisableAllRenderers()
		{
			foreach (var renderer in _renderers)
			{
				DisableRenderer(renderer);
			}
		}

		[System.Serializable]
		public struct LodRenderer
		{
			public GameObject obj;
			public Renderer renderer;
			public Renderer[] renderers;
		}
	}
}
