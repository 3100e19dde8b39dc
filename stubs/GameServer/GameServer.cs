// Stand-in for the game's server (the online list that Server.cs posts to): it keeps each device's latest posted
// row and answers the JSON array of the other devices' rows that carry a lineup.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

public class GameServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly Dictionary<string, Dictionary<string, string>> rows = new Dictionary<string, Dictionary<string, string>>();

    /// <summary>dotnet run --project stubs/GameServer -- PORT (8080 by default).</summary>
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
        new GameServer(port);
        Console.WriteLine("Game server stand-in on http://127.0.0.1:" + port + "/");
        Thread.Sleep(Timeout.Infinite);
    }

    public GameServer(int port)
    {
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Task.Run(() => { while (listener.IsListening) Answer(listener.GetContext()); });
    }

    /// <summary>
    /// Keeps the posted form as the device's row, with the names the game reads back; the form posts no skills.
    /// A row lacking a field (win, lose, country and the slots come only with a lineup the game's checks passed)
    /// is not listed.
    /// </summary>
    void Answer(HttpListenerContext context)
    {
        NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
        string device = form["deviceID"];
        Dictionary<string, string> row = new Dictionary<string, string>
        {
            ["name"] = form["playerName"], ["level"] = form["level"], ["credit"] = form["credit"], ["country"] = form["country"],
            ["win"] = form["win"], ["lose"] = form["lose"], ["slot_army"] = form["slotArmy"], ["slot_super"] = form["slotSuper"],
            ["slot_skill"] = "",
        };
        string list;
        lock (rows)
        {
            rows[device] = row;
            list = JsonSerializer.Serialize(rows.Where(r => r.Key != device && r.Value.Values.All(v => v != null)).Select(r => r.Value));
        }
        byte[] body = Encoding.UTF8.GetBytes(list);
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }

    public void Dispose() { listener.Close(); }
}
