// Stand-in for the app's content server: adverts, star-day pictures, image search and thumbnails from a folder, over HTTP (also as a proxy).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

/// <summary>
/// Answers one HTTP request per loopback connection, each on its own task. The request target is
/// also taken apart when it is a full proxy URL. It selects either a JSON list of the folder's PNG
/// and JPEG files, in ordinal order with URLs built on the request's Host, or one of those files by
/// name. Other paths and unknown names get a 404, and an error drops the connection without a
/// reply. Dispose stops the listener, which ends the accept loop.
/// </summary>
public sealed class ContentServer : IDisposable
{
    readonly string folder;
    readonly TcpListener listener;

    public int Port { get; }

    public ContentServer(string folder, int port = 0)
    {
        this.folder = folder;
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        Task.Run(Accept);
    }

    public void Dispose() => listener.Stop();

    async Task Accept()
    {
        while (true)
        {
            TcpClient c;
            try { c = await listener.AcceptTcpClientAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => Handle(c));
        }
    }

    void Handle(TcpClient c)
    {
        using (c)
        {
            try
            {
                var stream = c.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                var parts = (reader.ReadLine() ?? "").Split(' ');
                string host = null, line;
                while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                    if (line.StartsWith("Host:", StringComparison.OrdinalIgnoreCase)) host = line.Substring(5).Trim();
                var target = parts.Length > 1 ? parts[1] : "/";
                if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                {
                    int slash = target.IndexOf('/', 7);
                    host = slash < 0 ? target.Substring(7) : target.Substring(7, slash - 7);
                    target = slash < 0 ? "/" : target.Substring(slash);
                }
                int q = target.IndexOf('?');
                var path = q < 0 ? target : target.Substring(0, q);
                var query = q < 0 ? "" : target.Substring(q + 1);
                Respond(stream, path, query, host ?? "127.0.0.1:" + Port);
            }
            catch (Exception) { }
        }
    }

    void Respond(Stream stream, string path, string query, string host)
    {
        var names = Directory.GetFiles(folder).Select(Path.GetFileName)
            .Where(n => new[] { ".png", ".jpg", ".jpeg" }.Contains(Path.GetExtension(n).ToLowerInvariant()))
            .OrderBy(n => n, StringComparer.Ordinal).ToList();
        Func<string, string> url = n => "http://" + host + "/pictures/" + Uri.EscapeDataString(n);
        object json = null;
        string file = null;
        switch (path)
        {
            case "/getAdvert.php":
                json = new { status = "OK", data = names.Select(n => new { image_url = url(n), little_image_url = url(n), link_url = url(n) }) };
                break;
            case "/getStarDayImage.php":
                json = new { status = "OK", data = names.Select(n => new { little_image_url = "http://" + host + "/thumb.php?img=" + Uri.EscapeDataString(url(n)), medium_image_url = url(n), normal_image_url = url(n) }) };
                break;
            case "/searchImages2.php":
                var key = Uri.UnescapeDataString(Param(query, "key").Replace('+', ' '));
                json = new { searchResultList = names.Where(n => n.Contains(key, StringComparison.OrdinalIgnoreCase)).Select(n => new { imgurl = url(n) }) };
                break;
            case "/thumb.php":
                var img = Uri.UnescapeDataString(Param(query, "img"));
                file = Uri.UnescapeDataString(img.Substring(img.LastIndexOf('/') + 1));
                break;
            default:
                if (path.StartsWith("/pictures/")) file = Uri.UnescapeDataString(path.Substring(10));
                break;
        }
        if (json != null)
            Send(stream, "200 OK", "application/json", JsonSerializer.SerializeToUtf8Bytes(json));
        else if (file != null && names.Contains(file))
            Send(stream, "200 OK", file.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ? "image/png" : "image/jpeg", File.ReadAllBytes(Path.Combine(folder, file)));
        else
            Send(stream, "404 Not Found", "text/plain", Encoding.ASCII.GetBytes("not found"));
    }

    static string Param(string query, string name)
    {
        foreach (var p in query.Split('&'))
            if (p.StartsWith(name + "=")) return p.Substring(name.Length + 1);
        return "";
    }

    static void Send(Stream stream, string status, string type, byte[] body)
    {
        var head = $"HTTP/1.1 {status}\r\nContent-Type: {type}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n";
        stream.Write(Encoding.ASCII.GetBytes(head));
        stream.Write(body);
        stream.Flush();
    }
}
