// The plug-in stand-ins' own call log (not a plug-in class): every call to an ad, analytics, store, dialog or social
// stand-in is written to the console and kept here, so the host can print what they were told.
using System.Collections.Generic;

public static class PluginLog
{
    public static readonly List<string> Calls = new List<string>();

    internal static void Add(string call)
    {
        Calls.Add(call);
        UnityEngine.Debug.Log("[plug-in] " + call);
    }
}
