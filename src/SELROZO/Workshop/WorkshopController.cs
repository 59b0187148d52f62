using System;
using System.Collections.Generic;
using MapSelector;

namespace SELROZO.Workshop
{
    /// <summary>
    /// Merges cities shared through the workshop into the downloaded cities. No workshop service
    /// is reachable here, so the list passes through as loaded, made non-null.
    /// </summary>
    public class WorkshopController
    {
        /// <summary>
        /// Raised for each city the workshop adds.
        /// </summary>
        public event Action<SugestedMapContainer.EarthlyPlace> OnAddCity;

        public DownloadedCitiesController.DownloadedCitiesData Data { get; private set; }

        public void Init(DownloadedCitiesController.DownloadedCitiesData data)
        {
            Data = data ?? new DownloadedCitiesController.DownloadedCitiesData();
            if (Data.cities == null)
            {
                Data.cities = new List<SugestedMapContainer.EarthlyPlace>();
            }
        }
    }
}
