// Small working replacement (stand-in) of the app's web API, for local runs and tests.
// This part holds the HTTP plumbing: the listener loop, JSON output and file serving.
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ApiServer;

public partial class Server : IDisposable
{
    static readonly JsonSerializerOptions Plain = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static readonly JsonSerializerOptions PlainIndented = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, WriteIndented = true };

    readonly string dataDir;
    readonly HttpListener listener = new();
    Thread thread;

    public int Port { get; }
    public string BaseUrl => "http://127.0.0.1:" + Port;

    public Server(int port, string dataDir)
    {
        Port = port;
        this.dataDir = Path.GetFullPath(dataDir);
        listener.Prefixes.Add(BaseUrl + "/");
    }

    public void Start()
    {
        listener.Start();
        thread = new Thread(Loop) { IsBackground = true, Name = "ApiServer" };
        thread.Start();
    }

    public void Dispose()
    {
        try { listener.Close(); } catch { }
        if (thread != null && thread != Thread.CurrentThread) thread.Join(2000);
    }

    void Loop()
    {
        while (true)
        {
            HttpListenerContext ctx;
            try { ctx = listener.GetContext(); } catch { return; } // listener stopped
            try { Handle(ctx); }
            catch (Exception e)
            {
                try { Send(ctx, 500, Error("server_error", "Server error: " + e.GetType().Name)); } catch { }
            }
            finally { try { ctx.Response.Close(); } catch { } }
        }
    }

    void Handle(HttpListenerContext ctx)
    {
        string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath);
        if (!path.StartsWith("/api/")) { ServeFile(ctx, path); return; }
        var res = Api(ctx, path);
        Send(ctx, S(res["error_code"]) == "not_found" ? 404 : 200, res);
    }

    void ServeFile(HttpListenerContext ctx, string path)
    {
        string root = dataDir.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string full = Path.GetFullPath(Path.Combine(dataDir, path.TrimStart('/')));
        if (!full.StartsWith(root) || !File.Exists(full) || Path.GetFileName(full) == "data.json")
        {
            Send(ctx, 404, Error("file_not_found", "File not found"));
            return;
        }
        byte[] bytes = File.ReadAllBytes(full);
        string ext = Path.GetExtension(full).ToLowerInvariant();
        ctx.Response.ContentType = ext == ".png" ? "image/png" : ext == ".jpg" || ext == ".jpeg" ? "image/jpeg" : "application/octet-stream";
        ctx.Response.ContentLength64 = bytes.Length;
        if (ctx.Request.HttpMethod != "HEAD") ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
    }

    static void Send(HttpListenerContext ctx, int code, JsonObject body)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(body.ToJsonString(Plain));
        ctx.Response.StatusCode = code;
        ctx.Response.ContentType = "application/json; charset=utf-8";
        ctx.Response.ContentLength64 = bytes.Length;
        if (ctx.Request.HttpMethod != "HEAD") ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
    }

    static JsonObject Error(string code, string message) =>
        new() { ["status"] = "ERROR", ["error_code"] = code, ["message"] = message };

    static JsonObject Success(string message) => new() { ["status"] = "SUCCESS", ["message"] = message };

    // Text of a data value as a plain string.
    static string S(JsonNode n)
    {
        if (n == null) return "";
        return n.GetValueKind() == JsonValueKind.String ? n.GetValue<string>() : n.ToJsonString();
    }

    static Dictionary<string, string> ParsePairs(string text)
    {
        var d = new Dictionary<string, string>();
        foreach (string part in (text ?? "").TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int i = part.IndexOf('=');
            string k = WebUtility.UrlDecode(i < 0 ? part : part[..i]);
            d[k] = WebUtility.UrlDecode(i < 0 ? "" : part[(i + 1)..]);
        }
        return d;
    }

    static Dictionary<string, string> ReadForm(HttpListenerRequest req)
    {
        if (!req.HasEntityBody) return new();
        using var r = new StreamReader(req.InputStream, Encoding.UTF8);
        return ParsePairs(r.ReadToEnd());
    }

    JsonObject LoadData() => JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "data.json"))).AsObject();

    void SaveData(JsonObject data) => File.WriteAllText(Path.Combine(dataDir, "data.json"), data.ToJsonString(PlainIndented));
}
