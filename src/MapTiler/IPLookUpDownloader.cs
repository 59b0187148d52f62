/*
 * Fetches a geolocation lookup from a server through the shared request dispatcher and resolves
 * localized city and country names from it. GetLookUpAsync builds a fresh FromServerProvider for
 * each call and awaits it. When data comes back, it raises OnLookUpFound and then returns the same
 * object to the caller. The nested LookUp type picks a localized name by trying the exact language
 * code, then its two-letter prefix, then the untranslated name.
 */
using System;
using System.Threading.Tasks;
using MapOperator.Runtime.Providers;
using MapOperator.Runtime.Providers.Downloaders;
using MapOperator.Runtime.ResultHandlers;
using MapOperator.Runtime.Utils.Async;
using System.Collections.Generic;
using UnityEngine;

namespace MapTiler
{
    public class IPLookUpDownloader
    {
        [Serializable]
        public class LookUp
        {
            public string country;
            public string city;
            public double longitude;
            public double latitude;
            public int radius;
            public string postalCode;
            public Dictionary<string, string> countryTranslations;
            public Dictionary<string, string> cityTranslations;

            /// <summary>
            /// Tries the exact code first, then its first two characters, then the plain city name.
            /// For example, "pt-BR" with only a "pt" entry returns that entry, and with neither it
            /// returns city. Once the exact match fails, langCode must hold at least two
            /// characters, and cityTranslations must not be null.
            /// </summary>
            public string GetCityTranslation(string langCode)
            {
                if (cityTranslations.ContainsKey(langCode))
                {
                    return cityTranslations[langCode];
                }
                else
                {
                    var shortLangCode = langCode.Substring(0, 2);
                    if (cityTranslations.ContainsKey(shortLangCode))
                    {
                        return cityTranslations[shortLangCode];
                    }
                    
                    return city;
                }
            }

            /// <summary>
            /// Uses the same lookup order as GetCityTranslation, applied to countryTranslations and
            /// country.
            /// </summary>
            public string GetCountryTranslation(string langCode)
            {
                if (countryTranslations.ContainsKey(langCode))
                {
                    return countryTranslations[langCode];
                }
                else
                {
                    var shortLangCode = langCode.Substring(0, 2);
                    if (countryTranslations.ContainsKey(shortLangCode))
                    {
                        return countryTranslations[shortLangCode];
                    }
                    
                    return country;
                }
            }
        }

        public event Action<LookUp> OnLookUpFound;

        private readonly RequestsDispatcher _requestsDispatcher;

        public IPLookUpDownloader(RequestsDispatcher requestsDispatcher) => 
            _requestsDispatcher = requestsDispatcher;

        public async Task<LookUp> GetLookUpAsync(UnityCancellationTokenSource token)
        {
            var dataProvider = new FromServerProvider<LookUp>(new LookUpResultHandler(1), _requestsDispatcher);
            var result = await dataProvider.GetResultAsync(token.Token);

            // When the provider yields no data, the event is not raised and the caller receives
            // null.
            if (result.Data != null)
            {
                OnLookUpFound?.Invoke(result.Data);
            }
            
            return result.Data;
        }
    }
}
