// Stand-in for the app's video and app APIs, the YouTube Data API, the image hosts and the video host, on one loopback port.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

public class BackendServer
{
    static readonly JsonSerializerOptions Relaxed = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    readonly HttpListener listener = new HttpListener();
    readonly JsonNode catalog;
    readonly object sync = new object();
    readonly List<string> received = new List<string>();
    readonly Dictionary<string, int> views = new Dictionary<string, int>();
    readonly Dictionary<string, List<JsonObject>> added = new Dictionary<string, List<JsonObject>>();
    public Action<string> Log;

    public BackendServer(int port)
    {
        // A wildcard prefix, because the listener matches prefixes by the Host header; other clients are refused below.
        listener.Prefixes.Add("http://+:" + port + "/");
        catalog = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "catalog.json")));
    }

    public List<string> Received
    {
        get { lock (sync) return new List<string>(received); }
    }

    public int Views(string id)
    {
        lock (sync) return views.GetValueOrDefault(id);
    }

    public void Start()
    {
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                HttpListenerContext c;
                try
                {
                    c = listener.GetContext();
                }
                catch
                {
                    return;
                }
                try
                {
                    Handle(c);
                }
                catch (Exception e)
                {
                    Log?.Invoke("error: " + e.Message);
                    try
                    {
                        c.Response.StatusCode = 500;
                        c.Response.Close();
                    }
                    catch
                    {
                    }
                }
            }
        }) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        listener.Close();
    }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
        BackendServer server = new BackendServer(port) { Log = Console.WriteLine };
        server.Start();
        Console.WriteLine("listening on http://127.0.0.1:" + port);
        Thread.Sleep(Timeout.Infinite);
    }

    void Handle(HttpListenerContext c)
    {
        HttpListenerRequest q = c.Request;
        if (!IPAddress.IsLoopback(q.RemoteEndPoint.Address))
        {
            c.Response.Abort();
            return;
        }
        string host = q.Url.Host, body = new StreamReader(q.InputStream).ReadToEnd();
        string line = q.HttpMethod + " " + host + " " + q.RawUrl + (body.Length > 0 ? " " + (body.StartsWith("{") ? body : WebUtility.UrlDecode(body)) : "");
        string[] seg = q.RawUrl.Split('?')[0].Split('/').Select(s => WebUtility.UrlDecode(s)).ToArray();
        byte[] png = null;
        JsonNode json = null;
        Log?.Invoke(line);
        lock (sync)
        {
            received.Add(line);
            if (host == "img.example")
            {
                Match m = Regex.Match(q.Url.AbsolutePath, @"/(\d+)x(\d+)/");
                // Every image comes back as a plain white picture of the asked size, taken from a
                // WxH path segment or the w and h query values, unlike real image hosts, which
                // serve the actual pictures.
                png = Png(int.Parse(m.Success ? m.Groups[1].Value : q.QueryString["w"] ?? "320"), int.Parse(m.Success ? m.Groups[2].Value : q.QueryString["h"] ?? "180"));
            }
            else if (host == "video-host.example")
            {
                JsonNode v = seg.Length > 2 && seg[1] == "stream" ? Find("videos", seg[2]) : null;
                json = v == null ? null : new JsonObject { ["width"] = 1280, ["height"] = 720, ["duration"] = (int)v["seconds"] * 1000 };
            }
            else if (host == "www.googleapis.com")
            {
                // Only the id query value and the last path segment are read, so the key and part
                // parameters the YouTube Data API requires are ignored, and each found item
                // carries the same sections whatever parts were asked.
                json = YouTube(seg.Last(), q.QueryString["id"] ?? "");
            }
            else if (seg.Length > 2 && seg[1] == "api")
            {
                json = Api(seg, HttpUtility.ParseQueryString(body));
            }
        }
        byte[] data = json != null ? Encoding.UTF8.GetBytes(json.ToJsonString(Relaxed)) : png;
        c.Response.StatusCode = data == null ? 404 : 200;
        c.Response.ContentType = png != null ? "image/png" : "application/json";
        if (data != null)
        {
            c.Response.ContentLength64 = data.Length;
            c.Response.OutputStream.Write(data);
        }
        c.Response.Close();
    }

    JsonNode Api(string[] seg, NameValueCollection form)
    {
        string dev = form["device_id"] ?? "", id = form["youtube_id"] ?? "";
        JsonObject ok = new JsonObject { ["status"] = "ok" };
        if (!added.TryGetValue(dev, out List<JsonObject> mine))
        {
            added[dev] = mine = new List<JsonObject>();
        }
        switch (seg.Length > 3 ? seg[2] + "/" + seg[3] : seg[2])
        {
            case "videos/allv2":
                JsonArray all = new JsonArray();
                foreach (string kind in new[] { "videos", "channels", "playlists" })
                {
                    foreach (JsonNode v in catalog[kind].AsArray().Where(v => v["category"] != null))
                    {
                        all.Add(Item(v, kind.TrimEnd('s')));
                    }
                }
                foreach (JsonObject a in mine)
                {
                    all.Add(a.DeepClone());
                }
                return all;
            case "videos/channelv2":
                JsonNode ch = Find("channels", seg[4]);
                return ch == null ? null : new JsonObject { ["title"] = (string)ch["title"], ["userpic"] = Img("avatar/" + seg[4], 88, 88), ["items"] = Items(Videos(seg[4])) };
            case "videos/playlist":
                return Find("playlists", seg[4]) == null ? null : Items(Videos(seg[4]));
            case "videos/searchv2":
                return Items(catalog["videos"].AsArray().Where(v => ((string)v["title"]).Contains(seg[4], StringComparison.OrdinalIgnoreCase)));
            case "videos/add":
                mine.RemoveAll(a => (string)a["youtube_id"] == id);
                mine.Add(new JsonObject { ["youtube_id"] = id, ["user_id"] = (added.Keys.ToList().IndexOf(dev) + 2).ToString(), ["weight"] = "0", ["type"] = form["type"], ["category"] = form["category"] });
                return ok;
            case "videos/remove":
                mine.RemoveAll(a => (string)a["youtube_id"] == id);
                return ok;
            case "videos/viewvideo":
                string vid = form["id"] ?? "";
                views[vid] = views.GetValueOrDefault(vid) + 1;
                return new JsonObject { ["status"] = "ok", ["views"] = views[vid] };
            case "biblio":
                return new JsonObject { ["books"] = Shelf("books", "book", "300x400"), ["apps"] = Shelf("apps", "app", "256x256") };
            case "videos/updateUserInfo":
            case "push/register":
            case "users/email":
                return ok;
        }
        return null;
    }

    JsonArray Shelf(string kind, string prefix, string size)
    {
        return new JsonArray(catalog[kind].AsArray().Select((b, i) =>
        {
            string slug = prefix + (i + 1).ToString("00");
            return (JsonNode)new JsonObject
            {
                ["name"] = (string)b["name"], ["link_ios"] = "https://apps.example/ios/" + slug, ["link_android"] = "https://apps.example/android/" + slug,
                ["image"] = "http://img.example/" + size + "/" + slug + ".png", ["published"] = (string)b["published"]
            };
        }).ToArray());
    }

    JsonObject Item(JsonNode v, string type)
    {
        string id = (string)v["id"], ch = type == "channel" ? id : (string)v["channelId"];
        JsonObject o = new JsonObject
        {
            ["youtube_id"] = id, ["user_id"] = "1", ["weight"] = (string)v["weight"] ?? "0", ["category"] = (string)v["category"] ?? "learn", ["type"] = type,
            ["title"] = (string)v["title"], ["thumb"] = Img("thumb/" + id, 320, 180), ["userImg"] = Img("avatar/" + ch, 88, 88), ["channelId"] = ch
        };
        if (type == "video")
        {
            int s = (int)v["seconds"];
            o["duration"] = s / 3600 + ":" + (s / 60 % 60).ToString("00") + ":" + (s % 60).ToString("00");
        }
        else
        {
            o["count"] = Videos(id).Count;
        }
        return o;
    }

    JsonArray Items(IEnumerable<JsonNode> videos)
    {
        return new JsonArray(videos.Select(v => (JsonNode)Item(v, "video")).ToArray());
    }

    JsonNode Find(string kind, string id)
    {
        return catalog[kind].AsArray().FirstOrDefault(x => (string)x["id"] == id);
    }

    List<JsonNode> Videos(string id)
    {
        id = id.StartsWith("UU") ? "UC" + id.Substring(2) : id;
        JsonNode p = Find("playlists", id);
        return p != null ? p["videos"].AsArray().Select(x => Find("videos", (string)x)).ToList()
            : catalog["videos"].AsArray().Where(v => (string)v["channelId"] == id).ToList();
    }

    JsonNode YouTube(string kind, string ids)
    {
        JsonArray items = new JsonArray();
        foreach (string id in ids.Split(','))
        {
            JsonNode v = Find(kind, id), ch = Find("channels", id.StartsWith("UU") ? "UC" + id.Substring(2) : "");
            if (kind == "videos" && v != null)
            {
                int s = (int)v["seconds"];
                string iso = "PT" + (s >= 3600 ? s / 3600 + "H" : "") + (s / 60 % 60 > 0 ? s / 60 % 60 + "M" : "") + (s % 60 > 0 ? s % 60 + "S" : "");
                items.Add(new JsonObject { ["id"] = id, ["snippet"] = Snippet((string)v["title"], (string)v["channelId"], "thumb/" + id, false), ["contentDetails"] = new JsonObject { ["duration"] = iso } });
            }
            else if (kind == "channels" && v != null)
            {
                items.Add(new JsonObject
                {
                    ["id"] = id, ["snippet"] = Snippet((string)v["title"], null, "avatar/" + id, true), ["statistics"] = new JsonObject { ["videoCount"] = Videos(id).Count.ToString() },
                    ["contentDetails"] = new JsonObject { ["relatedPlaylists"] = new JsonObject { ["uploads"] = "UU" + id.Substring(2) } }
                });
            }
            else if (kind == "playlists" && (v != null || ch != null))
            {
                List<JsonNode> list = Videos(id);
                string title = v != null ? (string)v["title"] : "Uploads from " + (string)ch["title"];
                string owner = v != null ? (string)v["channelId"] : (string)ch["id"];
                items.Add(new JsonObject { ["id"] = id, ["snippet"] = Snippet(title, owner, "thumb/" + (list.Count > 0 ? (string)list[0]["id"] : id), false), ["contentDetails"] = new JsonObject { ["itemCount"] = list.Count } });
            }
        }
        // Only kind and items are returned, without the etag and pageInfo of a YouTube Data API
        // list response, and results are never split into pages.
        return new JsonObject { ["kind"] = "youtube#" + kind.TrimEnd('s') + "ListResponse", ["items"] = items };
    }

    static JsonObject Snippet(string title, string channelId, string image, bool square)
    {
        JsonObject s = new JsonObject { ["title"] = title };
        if (channelId != null)
        {
            s["channelId"] = channelId;
        }
        s["thumbnails"] = new JsonObject
        {
            ["default"] = new JsonObject { ["url"] = Img(image, square ? 88 : 120, square ? 88 : 90) },
            ["medium"] = new JsonObject { ["url"] = Img(image, square ? 240 : 320, square ? 240 : 180) }
        };
        return s;
    }

    static string Img(string name, int w, int h)
    {
        return "http://img.example/" + name + ".png?w=" + w + "&h=" + h;
    }

    static byte[] Png(int w, int h)
    {
        w = Math.Clamp(w, 1, 4096);
        h = Math.Clamp(h, 1, 4096);
        MemoryStream pixels = new MemoryStream(), png = new MemoryStream();
        using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
        {
            byte[] row = new byte[1 + w * 3];
            Array.Fill(row, (byte)255, 1, w * 3);
            for (int y = 0; y < h; y++)
            {
                z.Write(row);
            }
        }
        byte[] header = new byte[13];
        BinaryPrimitives.WriteInt32BigEndian(header, w);
        BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), h);
        header[8] = 8;
        header[9] = 2;
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        Chunk(png, "IHDR", header);
        Chunk(png, "IDAT", pixels.ToArray());
        Chunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    static void Chunk(Stream s, string type, byte[] data)
    {
        byte[] b = new byte[12 + data.Length];
        BinaryPrimitives.WriteInt32BigEndian(b, data.Length);
        Encoding.ASCII.GetBytes(type).CopyTo(b, 4);
        data.CopyTo(b, 8);
        uint crc = 0xFFFFFFFF;
        for (int i = 4; i < 8 + data.Length; i++)
        {
            crc ^= b[i];
            for (int k = 0; k < 8; k++)
            {
                crc = (crc >> 1) ^ ((crc & 1) != 0 ? 0xEDB88320 : 0);
            }
        }
        BinaryPrimitives.WriteUInt32BigEndian(b.AsSpan(8 + data.Length), ~crc);
        s.Write(b);
    }
}
