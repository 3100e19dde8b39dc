// Stand-in for the Game Center binding (GameCenterBinding, GameCenterScore) and the Android display-metrics plug-in
// (DisplayMetricsAndroid): achievements are only logged (PluginLog); the display is the stand-in's Screen.
using UnityEngine;

public static class GameCenterBinding
{
    public static void popAchievement(string title, string content) { PluginLog.Add("GameCenterBinding.popAchievement(" + title + ", " + content + ")"); }
}

public class GameCenterScore
{
    public int rank;
}

public static class DisplayMetricsAndroid
{
    public static int WidthPixels { get { return Screen.width; } }
    public static int HeightPixels { get { return Screen.height; } }
    public static float Density { get { return 1f; } }
}
