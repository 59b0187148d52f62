/*
 * Gives an interactable button an icon that is loaded asynchronously through Addressables. The
 * asset key is "icon_" followed by the Id, so SetId must come first; id "farm" loads "icon_farm".
 * When the load finishes, both images get the sprite, and from then on the icon is drawn at alpha
 * 1 while interactable and 0.2 otherwise. State changes that happen before the load completes do
 * not dim the icon.
 */
using System;
using UITools;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using Utilities.Extensions;

namespace UI
{
    public class ButtonWithIcon : InteractableButton
    {
        [SerializeField] private Image btnIcon;
        [SerializeField] private Image btnIconActive;

        public Action<PointerEventData> OnButtonClicked;

        public void LoadIcon()
        {
            // With no btnIcon assigned, nothing is loaded; when btnIcon is assigned, btnIconActive
            // must be assigned too, because the completion handler writes both.
            if (btnIcon != null)
            {
                Addressables.LoadAssetAsync<Sprite>($"icon_{Id}")
                    .Completed += Async_Completed;
            }
        }

        private void Async_Completed(AsyncOperationHandle<Sprite> obj)
        {
            btnIcon.sprite = obj.Result;
            btnIconActive.sprite = obj.Result;
            OnInteractableStateChanged += SetIconActive;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // If the load never completed, the handler was never added and removing it has no
            // effect.
            OnInteractableStateChanged -= SetIconActive;
        }

        protected virtual void SetIconActive(bool active)
        {
            if (active)
            {
                SetIconAlpha(1f);
            }
            else
            {
                SetIconAlpha(0.2f);
            }
        }

        private void SetIconAlpha(float alpha)
        {
            btnIcon.SetAlpha(alpha);
        }
    }
}
