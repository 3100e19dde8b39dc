// Stand-in for the Flurry analytics plug-in (FlurryAgent): sessions and events are only logged (PluginLog).
using System.Collections.Generic;
using System.Linq;

public class FlurryAgent
{
    static readonly FlurryAgent instance = new FlurryAgent();
    public static FlurryAgent Instance { get { return instance; } }

    public void onStartSession(string apiKey) { PluginLog.Add("FlurryAgent.onStartSession(" + apiKey + ")"); }
    public void onEndSession() { PluginLog.Add("FlurryAgent.onEndSession()"); }
    public void logEvent(string eventName) { PluginLog.Add("FlurryAgent.logEvent(" + eventName + ")"); }
    public void logEvent(string eventName, Dictionary<string, string> parameters)
    {
        PluginLog.Add("FlurryAgent.logEvent(" + eventName + ", {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "})");
    }
}
