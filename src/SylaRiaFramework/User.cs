using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace SylaRiaFramework
{
	// The player's saved data: keys and values kept as strings, written to PlayerPrefs by Save.
	public static class User
	{
		const string PREFS_KEY = "User";

		// the chip balance, brought from and to the server by ServerManager
		public static int chip;

		static Dictionary<string, string> data = new Dictionary<string, string>();

		// leaves value as it is when the key is absent
		public static void GetData<T>(string key, ref T value)
		{
			string s;
			if (!data.TryGetValue(key, out s)) return;
			if (typeof(T) == typeof(BigDecimal)) {
				var d = (BigDecimal)(object)value;
				BigDecimal.TryParse(s, ref d);
				value = (T)(object)d;
			} else {
				value = (T)Convert.ChangeType(s, typeof(T), CultureInfo.InvariantCulture);
			}
		}

		public static void SetData<T>(string key, T value)
		{
			data[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		public static void Save()
		{
			PlayerPrefs.SetString(PREFS_KEY, string.Join("\n", data.Select(kv => kv.Key + "=" + kv.Value)));
			PlayerPrefs.Save();
		}

		// the store as last saved
		public static void Load()
		{
			data = new Dictionary<string, string>();
			foreach (var line in PlayerPrefs.GetString(PREFS_KEY, string.Empty).Split('\n')) {
				var kv = line.Split('=');
				if (kv.Length == 2) data[kv[0]] = kv[1];
			}
		}
	}
}
