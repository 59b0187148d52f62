/*
 * Unity calls InitializeDefaultCulture at startup, making the invariant culture the default thread
 * culture so that number and date formatting does not follow the device locale.
 */
using System.Globalization;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Utilities.CultureInfoUtilities
{
    public static class DefaultCultureInfoSetter
    {
        [RuntimeInitializeOnLoadMethod]
        public static void InitializeDefaultCulture()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        }
    }
}
