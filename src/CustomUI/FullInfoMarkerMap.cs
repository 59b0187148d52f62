/*
 * Turns a map marker's detailed-info view on and off. Show and Hide switch the top panel, the
 * bottom panel and the status icon together. ShowStatusIcon activates only the icon and swaps its
 * sprite, and SetNameSquad writes the given string into the name label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CustomUI
{
    public class FullInfoMarkerMap : MonoBehaviour
    {
        [SerializeField] private GameObject FullInfoTop;
        [SerializeField] private GameObject FullInfoBot;
        [SerializeField] private Image FullInfoStatusIcon;
        [SerializeField] private TextMeshProUGUI nameUnit;
        public void Show()
        {
            FullInfoTop.gameObject.SetActive(true);
            FullInfoBot.gameObject.SetActive(true);
            FullInfoStatusIcon.gameObject.SetActive(true);
        }
        
        /// <summary>
        /// Only the icon is activated here, so the icon can be visible while the top and bottom
        /// panels stay hidden.
        /// </summary>
        public void ShowStatusIcon(Sprite sprite)
        {
            FullInfoStatusIcon.gameObject.SetActive(true);
            FullInfoStatusIcon.sprite = sprite;
        }
        
        public void SetNameSquad(string _nameUnit)
        {
            nameUnit.text = _nameUnit;
        }
        
        public void Hide()
        {
            FullInfoTop.gameObject.SetActive(false);
            FullInfoBot.gameObject.SetActive(false);
            FullInfoStatusIcon.gameObject.SetActive(false);
        }
    }
}
