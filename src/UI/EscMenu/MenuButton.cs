/*
 * A menu button with hover highlighting and a sticky clicked state. Pointer enter highlights it,
 * and pointer exit un-highlights it unless it was clicked. A click through the event trigger sets
 * the clicked flag, raises ButtonClicked, then calls the listener from AddClickListener. Enabled
 * toggles the event trigger and the text colour, and setting it to true clears the clicked state.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace UI.EscMenu
{
	public class MenuButton : BaseButtonUI
	{
		[SerializeField] private Color highlightColor;
		[SerializeField] private Color highlightTextColor = Color.white;
		[SerializeField] private TextMeshProUGUI buttonText;
		[SerializeField] private Button button;
		public Button Button => button;
		
		private const string activeColorCode = "#B2B2B2";
		private const string deactiveColorCode = "#4B4B4B";

		private Color activeColor;
		private Color deactiveColor;
		
		private Color _initColor;
		private Color _initTextColor;

		public Action OnHighlighted;
		public bool IsClicked => _isClicked;
		public bool Highlighted { get; private set; }

		public event Action<MenuButton> ButtonClicked;
		public bool Active { get; set; }
		public bool Enabled
		{
			get => eventTrigger.enabled;
			set
			{
				if (!value)
				{
					// A clicked button cannot be disabled: the setter returns before the colour or
					// the trigger are touched.
					if (_isClicked)
						return;
					eventTrigger.OnPointerExit(null);
					// Игнорируем события нажатий кнопки в eventTrigger
					buttonText.color = deactiveColor;
				}
				else
				{
					// Re-enabling a non-interactable button leaves its colour and clicked flag
					// alone and only switches the trigger back on.
					if (button.IsInteractable())
					{
						buttonText.color = activeColor;
						_isClicked = false;
						Unhighlight();
					}
				}

				if (eventTrigger.enabled != value)
					eventTrigger.enabled = value;
			}
		}

		private System.Action<PointerEventData> _onClickListener;

		/// <summary>
		/// Only the most recent listener is kept, while OnButtonClicked is subscribed to the
		/// trigger again on every call.
		/// </summary>
		public void AddClickListener(Action<PointerEventData> listener)
		{
			eventTrigger.OnPointerClickAction += OnButtonClicked;
			_onClickListener = listener;
		}

		protected override void Awake()
		{
			base.Awake();
			Active = true;

			// Turns the hex codes into the text colours used by Enabled. The initial colours
			// captured next are what Unhighlight restores.
			ColorUtility.TryParseHtmlString(activeColorCode, out activeColor);
			ColorUtility.TryParseHtmlString(deactiveColorCode, out deactiveColor);
			
			_initColor = button.image.color;
			_initTextColor = buttonText.color;
		}

		protected override void OnPointerEnter(PointerEventData eventData)
		{
			base.OnPointerEnter(eventData);
			Highlight();
		}

		private bool _isClicked;

		protected override void OnPointerExit(PointerEventData eventData)
		{
			if (_isClicked)
				return;
			
			base.OnPointerExit(eventData);
			Unhighlight();
		}

		protected override void Highlight()
		{
			// Inactive or already highlighted buttons skip this, so OnHighlighted fires once per
			// highlight.
			if (!Active)
				return;

			if (Highlighted)
				return;		
			Highlighted = true;
			
			buttonImage.color = highlightColor;
			buttonText.color = highlightTextColor;
			
			OnHighlighted?.Invoke();
		}

		protected override void Unhighlight()
		{
			buttonImage.material = null;
			buttonImage.color = _initColor;
			buttonText.color = _initTextColor;

			Highlighted = false;
		}

		/// <summary>
		/// Also clears the clicked flag, so later pointer exits can un-highlight the button again.
		/// </summary>
		public void ForceUnhighlight()
		{
			Unhighlight();
			_isClicked = false;
		}

		private void OnButtonClicked(PointerEventData eventData)
		{
			_isClicked = true;
			
			ButtonClicked?.Invoke(this);
			_onClickListener?.Invoke(eventData);
		}
	}
}
