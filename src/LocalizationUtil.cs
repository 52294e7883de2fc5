using UnityEngine;
using System.Collections.Generic;

public static class LocalizationUtil {
	static Dictionary<string, string> _strings = new Dictionary<string, string>();

	// Reads Resources/Localization: one KEY=text a line, "\n" in a text is a line break.
	public static void Init() {
		_strings.Clear();
		TextAsset asset = Resources.Load("Localization") as TextAsset;
		foreach(string line in asset.text.Split('\n')) {
			int eq = line.IndexOf('=');
			if(eq > 0) {
				_strings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).TrimEnd('\r').Replace("\\n", "\n");
			}
		}
	}

	// The text for key, or the key itself when there is none.
	public static string GetString(string key) {
		string text;
		return _strings.TryGetValue(key, out text) ? text : key;
	}

	public static string GetStringWithParams(string key, params object[] args) {
		return string.Format(GetString(key), args);
	}
}
