/*
 * Gives a city suggestion's display name by returning its text field unchanged.
 */
using MapOperator.Runtime.Data.Dto;

namespace MapEssentials.Extensions
{
    public static class CitySuggestionExtensions
    {
        public static string GetCityName(this CitySuggestion citySuggestion, params string[] languages)
        {
            return citySuggestion.text;
        }
    }
}
