/*
 * Stores booleans in PlayerPrefs as the ints 1 and 0.
 */
using UnityEngine;

namespace Utilities.Extensions
{
	public static class PlayerPrefsExtension
	{
		public static bool GetBool(string keyId)
		{
			// A missing key reads as 0, so it gives false, as does any stored value other than 1.
			return PlayerPrefs.GetInt(keyId) == 1;
		}

		public static void SetBool(string keyId, bool value)
		{
			int intValue = value ? 1 : 0;
			PlayerPrefs.SetInt(keyId, intValue);
		}

		public static void SetBoolIfNotExists(string keyId, bool defaultValue)
		{
			if (PlayerPrefs.HasKey(keyId) == false)
			{
				SetBool(keyId, defaultValue);
			}
		}

		public static bool GetBoolAndCheckIfExists(string keyId, bool defaultValue)
		{
			// The default is written only on first access. Later calls return the stored value,
			// whatever default they pass.
			SetBoolIfNotExists(keyId, defaultValue);
			return GetBool(keyId);
		}
	}
}
