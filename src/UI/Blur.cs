/*
 * Shows a blur overlay by using DOTween to animate a shader size property from 0 to 1 on a private
 * copy of the image's material.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class Blur : MonoBehaviour
	{
		[SerializeField] private Image blurImage;
		[SerializeField] private float animDuration;
		
		private readonly int _blurPropertyID = Shader.PropertyToID("_Size");
		private Tween _currTween;
		private Material _blurMaterial;
		private const float FullBlurValue = 1f;

		private void Awake()
		{
			CreateMaterialIfItNull();
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
		
		public void MakeBlur()
		{
			gameObject.SetActive(true);
			_currTween?.Kill();
			SetBlurProperty(0f);
			// The running tween was killed and the value reset to 0 first, so each call replays
			// the fade-in from an unblurred start.
			_currTween = DOTween.To(GetBlurProperty, SetBlurProperty, FullBlurValue, animDuration).SetEase(Ease.InExpo);
		}

		private float GetBlurProperty()
		{
			CreateMaterialIfItNull();
			return _blurMaterial.GetFloat(_blurPropertyID);
		}

		private void SetBlurProperty(float value)
		{
			CreateMaterialIfItNull();
			_blurMaterial.SetFloat(_blurPropertyID, value);
			blurImage.material = _blurMaterial;
		}

		private void CreateMaterialIfItNull()
		{
			if(_blurMaterial == null)
			{
				// Copies the material so that changing the property does not touch the shared
				// original.
				_blurMaterial = new Material(blurImage.material);
				_blurMaterial.SetFloat(_blurPropertyID, 0);
			}
		}
	}
}
