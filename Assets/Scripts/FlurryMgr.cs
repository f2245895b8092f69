using System.Collections.Generic;

/// <summary>
/// Analytics: one instance for the whole game, made on first use and kept across scene loads.
/// </summary>
public class FlurryMgr : PersistentSingleton<FlurryMgr>
{
    public void LogEvent(string eventName, string key, string value)
    {
        Flurry.LogEvent(eventName, new Dictionary<string, string> { { key, value } });
    }
}
