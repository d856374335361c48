/*
 * Builds key paths under the program's sequence editor key and reads DWORD values from
 * HKEY_CURRENT_USER. It falls back to the caller's default when the key, the value or its type
 * doesn't fit.
 */
using Microsoft.Win32;

namespace ZenriVel.DotNetShared
{
	/// <summary>
	/// The program's settings under HKEY_CURRENT_USER.
	/// </summary>
	public static class LORRegistry
	{
		private const string SequenceEditorKeyName = @"Software\ZenriVel\PixelEditor\SequenceEditor";

		public static string SETooltipsKeyName()
		{
			return SequenceEditorKeyName + @"\Tooltips";
		}

		public static string SEEffectFavoritesKeyName()
		{
			return SequenceEditorKeyName + @"\EffectFavorites";
		}

		/// <summary>
		/// A DWORD value read as a boolean, nonzero being true.
		/// </summary>
		public static bool GetBooleanValue(string key, string name, bool defaultValue)
		{
			object value = GetValue(key, name);
			// Only a DWORD comes back as an int; a string or QWORD value gives the default.
			return (value is int) ? (int)value != 0 : defaultValue;
		}

		public static int GetIntegerValue(string key, string name, int defaultValue)
		{
			object value = GetValue(key, name);
			return (value is int) ? (int)value : defaultValue;
		}

		private static object GetValue(string key, string name)
		{
			using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(key))
			{
				// The key is opened read-only; a missing key or value gives null, so callers get
				// their default.
				return (regKey == null) ? null : regKey.GetValue(name);
			}
		}
	}
}
