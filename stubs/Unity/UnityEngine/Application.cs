// Stand-in for Unity's engine (UnityEngine): Application (paths, platform, language, scene loading, URLs).
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine {
	public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, Android = 11 }

	public enum SystemLanguage {
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
		French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish,
		Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
	}

	public static class Application {
		public static string persistentDataPath { get { Directory.CreateDirectory(EngineHost.DataPath); return EngineHost.DataPath; } }
		public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		/// <summary>
		/// Always Android in this stub, whereas Unity reports the platform it actually runs on.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.Android;
		// the machine's UI language (LANG, LC_ALL...) by its English name; English where it has none
		public static SystemLanguage systemLanguage => Enum.TryParse(CultureInfo.CurrentUICulture.EnglishName.Split(" (")[0], out SystemLanguage l) ? l : SystemLanguage.English;
		public static string bundleIdentifier => "com.example.puzzlegame.free";
		public static AsyncOperation LoadLevelAsync(string levelName) => Engine.LoadLevelAsync(levelName);
		/// <summary>
		/// Only prints the URL here, while Unity opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
		public static void ExternalCall(string functionName, params object[] args) =>
			Console.WriteLine("ExternalCall: " + functionName + "(" + string.Join(", ", args.Select(a => a?.ToString())) + ")");
	}
}
