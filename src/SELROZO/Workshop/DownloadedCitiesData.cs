/*
 * Serializable struct holding a list of SugestedMapContainer.EarthlyPlace cities.
 */
using System;
using System.Collections.Generic;
using MapEssentials;
using UnityEngine;

namespace SELROZO.Workshop
{
    [Serializable]
    public struct DownloadedCitiesData {
        public List<SugestedMapContainer.EarthlyPlace> cities;
    }
}
