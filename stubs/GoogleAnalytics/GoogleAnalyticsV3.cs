// Plain stand-in for the analytics plugin (GoogleAnalyticsV3): the component and the calls the project's code
// makes; it records nothing.
public class GoogleAnalyticsV3 : UnityEngine.MonoBehaviour
{
    public void StartSession() { }
    public void LogScreen(string title) { }
    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value) { }
    public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping, string currencyCode) { }
    public void LogItem(string transID, string name, string sku, string category, double price, long quantity, string currencyCode) { }
}
