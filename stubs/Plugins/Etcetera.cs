// Stand-in for the Etcetera Android plug-in (EtceteraAndroid, EtceteraAndroidManager): native alerts and dialogs
// are only logged (PluginLog); no prompt is ever answered, so its event is raised only by a test's own call.
using System;
using UnityEngine;

public static class EtceteraAndroid
{
    public static void showAlert(string title, string message, string positiveButton)
    {
        PluginLog.Add("EtceteraAndroid.showAlert(" + title + ", " + message + ", " + positiveButton + ")");
    }
    public static void showProgressDialog(string title, string message)
    {
        PluginLog.Add("EtceteraAndroid.showProgressDialog(" + title + ", " + message + ")");
    }
    public static void hideProgressDialog() { PluginLog.Add("EtceteraAndroid.hideProgressDialog()"); }
    public static void showAlertPromptWithTwoFields(string title, string message, string hint1, string hint2,
        string text1, string text2, string positiveButton, string negativeButton)
    {
        PluginLog.Add("EtceteraAndroid.showAlertPromptWithTwoFields(" + title + ")");
    }
}

public class EtceteraAndroidManager : MonoBehaviour
{
    public static Action<string, string> twoFieldPromptFinishedWithTextEvent;
}
