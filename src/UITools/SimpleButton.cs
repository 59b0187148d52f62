/*
 * Fills a suggestion button from a city search result. It shows the place name without its last
 * comma-separated part and clears the population text.
 */
using MapOperator.Runtime.Data.Dto;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UITools
{
    public class SimpleButton : MonoBehaviour 
    {
        [SerializeField] public TMPro.TextMeshProUGUI translateText;
        [SerializeField] private TMPro.TextMeshProUGUI populationText;
        [SerializeField] private TMPro.TextMeshProUGUI countryText;
        [SerializeField] public Button button;
        [SerializeField] public EventTrigger eventTriggert;

        public void Load(CitySuggestion citySuggestion)
        {
            // "A, B, C" shows as "A, B"; a name with no comma is shown in full.
            int commaIndex = citySuggestion.place_name.LastIndexOf(',');
            translateText.text = commaIndex >= 0 ? citySuggestion?.place_name.Substring(0, commaIndex) : citySuggestion.place_name;
            populationText.text = "";
        }
    }
}
