/*
 * Reads one key of a string-keyed object dictionary as a long, string or bool. Each read returns
 * the caller's default when the dictionary is null, the key is absent or its value is null. It
 * also returns the default, after logging a warning, when the conversion throws.
 */
using System;
using System.Collections.Generic;

// typed reads of MiniJSON objects, with a default when the key is missing or of another kind
public static class DictionaryExtensions {
	public static long GetValueL(this Dictionary<string, object> dict, string key, long defaultValue = 0) {
		try {
			object value;
			if (dict != null && dict.TryGetValue(key, out value) && value != null) {
				// A double is rounded half to even (2.5 gives 2), and a string such as "42" is
				// parsed; "4.2" throws and so yields the default.
				return Convert.ToInt64(value);
			}
		}
		catch {
			Logging.LogWarning("[DictionaryExtensions] GetValueL " + key + " dropped");
		}
		return defaultValue;
	}
	
	public static string GetValueS(this Dictionary<string, object> dict, string key, string defaultValue = "") {
		try {
			object value;
			if (dict != null && dict.TryGetValue(key, out value) && value != null) {
				return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
			}
		}
		catch {
			Logging.LogWarning("[DictionaryExtensions] GetValueS " + key + " dropped");
		}
		return defaultValue;
	}
	
	public static bool GetValueB(this Dictionary<string, object> dict, string key, bool defaultValue = false) {
		try {
			object value;
			if (dict != null && dict.TryGetValue(key, out value) && value != null) {
				// A string converts only if it is "true" or "false", in any letter case; a number
				// is true when it is nonzero.
				return Convert.ToBoolean(value, System.Globalization.CultureInfo.InvariantCulture);
			}
		}
		catch {
			Logging.LogWarning("[DictionaryExtensions] GetValueB " + key + " dropped");
		}
		return defaultValue;
	}
}
