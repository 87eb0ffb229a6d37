// Stand-in for Unity Ads 1.x (UnityEngine.Advertisements): no ad is ever ready; each call is printed and Show reports Failed.
using System;

namespace UnityEngine.Advertisements {
	public enum ShowResult { Failed, Finished }

	public class ShowOptions {
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement {
		public static void Initialize(string appId) => Console.WriteLine("UnityAds: Initialize " + appId);
		public static bool isReady(string zoneId = null) {
			Console.WriteLine("UnityAds: isReady " + (zoneId ?? "default") + " -> false");
			return false;
		}
		public static void Show(string zoneId = null, ShowOptions options = null) {
			Console.WriteLine("UnityAds: Show " + (zoneId ?? "default") + " -> Failed");
			options?.resultCallback?.Invoke(ShowResult.Failed);
		}
	}
}
