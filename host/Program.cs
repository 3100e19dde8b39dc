// Starts the game's code on the stand-in engine: runs the loading scene until it has finished, then prints what the
// game's code computed and what the plug-in stand-ins were told.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Engine.Reset(Environment.TickCount);
        SpriteText tip = Startup.RunLoadingScene();
        Engine.Quit();

        GameController game = GameController._instance;
        Player player = Player._instance;
        Console.WriteLine();
        Console.WriteLine("Language:        " + game.languageMgr.GetLanguage());
        Console.WriteLine("Tip shown:       " + tip.Text);
        Console.WriteLine("Level loaded:    " + Application.loadedLevelName);
        Console.WriteLine("Device:          " + game.deviceGen + ", " + Screen.width + "x" + Screen.height
            + ", game resolution " + game.gameResolution);
        Console.WriteLine("Player:          " + (string.IsNullOrEmpty(player.playerName) ? "(no name yet)" : player.playerName)
            + ", gold " + player.GetFormatGold() + ", exp " + player.exp
            + ", commander level " + Util.GetCommanderLevel(player.exp));
        Console.WriteLine("Save file:       " + Application.persistentDataPath);
        Console.WriteLine("Plug-in calls:");
        foreach (string call in PluginLog.Calls) Console.WriteLine("  " + call);
    }
}
