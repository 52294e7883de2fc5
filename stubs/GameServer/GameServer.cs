// Stand-in for the game's server: answers the ServerStats scripts over loopback HTTP (reached as a proxy).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

public class GameServer
{
    public class Data
    {
        public Dictionary<string, int> Users { get; set; } = new();
        public Dictionary<int, Dictionary<string, int>> Inventories { get; set; } = new();
        public Dictionary<int, string> Names { get; set; } = new();
    }

    const string DefaultKey = "YOUR_SECRET_KEY";    // ServerStats.SECRET_KEY
    readonly TcpListener _listener;
    readonly string _file, _key;
    public Data data;
    public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

    public GameServer(int port, string dataFile, string key = DefaultKey)
    {
        _listener = new TcpListener(IPAddress.Loopback, port);
        _file = dataFile;
        _key = key;
        data = File.Exists(dataFile) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(dataFile)) : new Data();
    }

    public GameServer Start()
    {
        _listener.Start();
        Task.Run(async () =>
        {
            try { while (true) { var c = await _listener.AcceptTcpClientAsync(); _ = Task.Run(() => Serve(c)); } }
            catch (Exception) { }
        });
        return this;
    }

    public void Stop() => _listener.Stop();

    void Serve(TcpClient client)
    {
        using (client)
        {
            var stream = client.GetStream();
            var reader = new StreamReader(stream, Encoding.ASCII);
            var target = reader.ReadLine()?.Split(' ')[1] ?? "";
            int length = 0;
            for (string line; !string.IsNullOrEmpty(line = reader.ReadLine());)
                if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(line.Substring(15));
            var body = new char[length];
            for (int n = 0; n < length;) n += reader.Read(body, n, length - n);
            var form = new List<KeyValuePair<string, string>>();
            foreach (var pair in new string(body).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = pair.Split('=');
                form.Add(new(WebUtility.UrlDecode(kv[0]), WebUtility.UrlDecode(kv.Length > 1 ? kv[1] : "")));
            }
            // The game signs each request with the MD5 of its other fields' values, in order, and the secret key.
            var signed = string.Concat(form.Where(kv => kv.Key != "hash").Select(kv => kv.Value)) + _key;
            bool valid = form.Any(kv => kv.Key == "hash" && kv.Value == Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(signed))));
            string answer = null;
            if (valid) lock (this) answer = Answer(Path.GetFileNameWithoutExtension(target.Split('?')[0]), form);
            var status = answer != null ? "200 OK" : valid ? "404 Not Found" : "403 Forbidden";
            var text = answer ?? status.Substring(4);
            var head = $"HTTP/1.1 {status}\r\nContent-Type: text/plain\r\nContent-Length: {Encoding.UTF8.GetByteCount(text)}\r\nConnection: close\r\n\r\n";
            var bytes = Encoding.UTF8.GetBytes(head + text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }

    string Answer(string script, List<KeyValuePair<string, string>> form)
    {
        string F(string key) => form.FirstOrDefault(kv => kv.Key == key).Value;
        int user = int.TryParse(F("userId"), out var u) ? u : -1;
        if (!data.Inventories.TryGetValue(user, out var inv)) inv = new Dictionary<string, int>();
        switch (script)
        {
            case "get_userid":
                var login = F("idType") + ":" + F("idString");
                if (!data.Users.TryGetValue(login, out var id)) { data.Users[login] = id = data.Users.Count + 1; Save(); }
                return id.ToString();
            case "get_userinv":
                return inv.GetValueOrDefault(F("invType")).ToString();
            case "get_userinvs":
                return string.Concat(inv.Select(kv => kv.Key + "," + kv.Value + ","));
            case "set_userinv":
                inv[F("invType")] = int.Parse(F("amt"));
                break;
            case "set_userinvs":
                var types = form.Where(kv => kv.Key == "invType[]").ToList();
                var amts = form.Where(kv => kv.Key == "amt[]").ToList();
                for (int i = 0; i < types.Count; i++) inv[types[i].Value] = int.Parse(amts[i].Value);
                break;
            case "set_displayname":
                data.Names[user] = F("displayName");
                Save();
                return "1";
            default:
                return null;
        }
        data.Inventories[user] = inv;
        Save();
        return "1";
    }

    void Save() => File.WriteAllText(_file, JsonSerializer.Serialize(data));

    static void Main(string[] args)
    {
        string Arg(string name, string env, string def)
        {
            int i = Array.IndexOf(args, name);
            return i >= 0 ? args[i + 1] : Environment.GetEnvironmentVariable(env) ?? def;
        }
        var server = new GameServer(int.Parse(Arg("--port", "GAMESERVER_PORT", "8089")), Arg("--data", "GAMESERVER_DATA", "gameserver.json"),
            Arg("--key", "GAMESERVER_KEY", DefaultKey)).Start();
        Console.WriteLine($"Game server stand-in on http://127.0.0.1:{server.Port}, data in {Path.GetFullPath(server._file)}");
        Thread.Sleep(Timeout.Infinite);
    }
}
