/*
 * Places returned by a city search; the array starts empty, not null.
 */
using System;

namespace MapOperator.Runtime.Data.Dto
{
    [Serializable]
    public class CitySuggestions
    {
        public CitySuggestion[] features = new CitySuggestion[0];
    }
}
