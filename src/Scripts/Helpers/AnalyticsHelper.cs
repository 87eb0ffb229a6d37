// analytics events go to the log only: nothing is sent
public static class AnalyticsHelper {
	/// <summary>
	/// Writes one log line with the four parts joined by bars, for example Event("Level won",
	/// "1_2", "1_2", 150).
	/// </summary>
	public static void Event(string category, string action, string label = "", int value = 0) {
		UnityEngine.Debug.Log("[AnalyticsHelper] Event " + category + " | " + action + " | " + label + " | " + value);
	}
	
	public static void Screen(string screenName) {
		UnityEngine.Debug.Log("[AnalyticsHelper] Screen " + screenName);
	}
	
	/// <summary>
	/// The price is printed in the default number format, followed by the currency.
	/// </summary>
	public static void Transaction(string transactionId, double price, string currency, string name, string sku) {
		UnityEngine.Debug.Log("[AnalyticsHelper] Transaction " + transactionId + " | " + price + " " + currency + " | " + name + " | " + sku);
	}
}
