// Small working replacement (stand-in) of the app's web API, for local runs and tests.
// This part holds the endpoints that ApiConnection calls. data.json is read on every request.
using System.Net;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace ApiServer;

static class NodeExt
{
    public static JsonArray Arr(this JsonNode n) => n as JsonArray ?? new JsonArray();
}

public partial class Server
{
    static readonly string[] ProjectFields = { "id", "name", "description", "client_name", "is_free", "project_date", "project_date_string", "image", "imagethumb" };
    static readonly string[] FileFields = { "image", "imagethumb", "thumbnail" };

    JsonObject Api(HttpListenerContext ctx, string path)
    {
        var req = ctx.Request;
        var q = ParsePairs(req.Url.Query);
        var data = LoadData();
        var users = data["users"].Arr();

        if (path == "/api/login") return Login(data, users, ReadForm(req));
        if (path == "/api/passwordReset") return PasswordReset(users, ReadForm(req));

        // Every other endpoint: an empty token is a guest, a token that is no user's current one is refused.
        // A user's current token is kept in data.json, so a session outlives a restart of the server.
        string token = req.Headers["token"] ?? "";
        JsonNode account = token == "" ? null : users.FirstOrDefault(x => S(x["token"]) == token);
        if (token != "" && account == null) return Error("not_authorized", "Token is not valid");

        if (path == "/api/logout")
        {
            if (account == null) return Error("not_authorized", "Not signed in");
            account.AsObject().Remove("token");
            SaveData(data);
            return Success("Logout success");
        }
        if (path == "/api/passwordUpdate") return PasswordUpdate(data, account, ReadForm(req));

        string[] parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries); // "api", ...
        var projects = data["projects"].Arr();
        if (parts.Length == 2 && parts[1] == "project") return ProjectList(projects, q);
        if (parts.Length == 3 && parts[1] == "project") return ProjectDetail(projects, parts[2]);
        if (parts.Length == 3 && parts[1] == "projectGallery") return Gallery(projects, parts[2], q);
        if (parts.Length == 3 && parts[1] == "config" && (parts[2] == "about" || parts[2] == "contact"))
        {
            var list = new JsonArray();
            foreach (var c in data[parts[2]].Arr()) list.Add(Pick(c, "id", "config_name", "config_value"));
            return new JsonObject { ["status"] = "SUCCESS", ["message"] = "OK", ["data"] = list };
        }
        if (parts.Length == 2 && parts[1] == "news")
        {
            int limit = Num(q, "limit", 100, out string limitText);
            var all = data["news"].Arr();
            var list = new JsonArray();
            foreach (var n in all.Take(limit)) list.Add(Pick(n, "id", "title", "article", "date_post", "date_post_string", "image", "imagethumb"));
            if (list.Count == 0) return Error("news_not_found", "News not found");
            return Page(list, "0", limitText, all.Count);
        }
        return Error("not_found", "Unknown endpoint " + path);
    }

    JsonObject Login(JsonObject data, JsonArray users, Dictionary<string, string> form)
    {
        var u = users.FirstOrDefault(x => S(x["user"]) == form.GetValueOrDefault("username", "") && S(x["user"]) != "");
        if (u == null) return Error("user_not_found", "User not found");
        if (S(u["password"]) != form.GetValueOrDefault("password", "")) return Error("login_error", "Wrong username or password");
        string token = RandomNumberGenerator.GetHexString(40, true);
        u["token"] = token;
        SaveData(data);
        var perms = new JsonArray();
        foreach (var p in u["permission"].Arr()) perms.Add(S(p));
        return new JsonObject { ["status"] = "SUCCESS", ["message"] = "Login success", ["token"] = token, ["user"] = S(u["user"]), ["name"] = S(u["name"]), ["permission"] = perms };
    }

    JsonObject PasswordReset(JsonArray users, Dictionary<string, string> form)
    {
        string email = form.GetValueOrDefault("email", "").Trim();
        var u = users.FirstOrDefault(x => email != "" && string.Equals(S(x["email"]), email, StringComparison.OrdinalIgnoreCase));
        if (u == null) return Error("email_not_found", "Email not found");
        return new JsonObject { ["status"] = "SUCCESS", ["message"] = "A reset link was sent", ["email"] = S(u["email"]) };
    }

    JsonObject PasswordUpdate(JsonObject data, JsonNode u, Dictionary<string, string> form)
    {
        if (u == null) return Error("not_authorized", "Not signed in");
        if (S(u["password"]) != form.GetValueOrDefault("password_old", "")) return Error("wrong_password", "Old password is wrong");
        string pw = form.GetValueOrDefault("password", "");
        if (pw.Trim() == "") return Error("invalid_password", "New password is empty");
        u["password"] = pw;
        SaveData(data);
        return Success("Password updated");
    }

    JsonObject ProjectList(JsonArray projects, Dictionary<string, string> q)
    {
        int limit = Num(q, "limit", 10, out string limitText);
        List<JsonNode> matching = projects.ToList();
        int offset = 0;
        string offsetText = "0";
        if (q.TryGetValue("load_more", out string exclude))
        {
            var ids = exclude.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToHashSet();
            matching = matching.Where(p => !ids.Contains(S(p["id"]))).ToList();
        }
        else offset = Num(q, "offset", 0, out offsetText);
        var list = new JsonArray();
        foreach (var p in matching.Skip(offset).Take(limit)) list.Add(ProjectSummary(p));
        if (list.Count == 0) return Error("project_not_found", "Project not found");
        return Page(list, offsetText, limitText, matching.Count);
    }

    JsonObject ProjectDetail(JsonArray projects, string id)
    {
        var p = projects.FirstOrDefault(x => S(x["id"]) == id);
        if (p == null) return Error("project_not_found", "Project not found");
        var rooms = p["list_360"].Arr();
        var outRooms = new JsonArray();
        foreach (var r in rooms)
        {
            var o = Pick(r, "id_360", "location");
            var images = new JsonArray();
            foreach (var i in r["list_image"].Arr())
                images.Add(Pick(i, "id_image", "style_name", "image", "thumbnail", "is_default"));
            var pins = new JsonArray();
            foreach (var pin in r["list_pinpoint"].Arr())
            {
                var po = Pick(pin, "id_pinpoint");
                string target = S(pin["id_target"]);
                if (target != "")
                {
                    po["id_target"] = target;
                    po["target"] = S(rooms.FirstOrDefault(x => S(x["id_360"]) == target)?["location"]);
                }
                pins.Add(PickInto(po, pin, "x", "y", "z", "description"));
            }
            o["total_image"] = images.Count.ToString(); o["total_pinpoint"] = pins.Count.ToString();
            o["list_image"] = images; o["list_pinpoint"] = pins;
            outRooms.Add(o);
        }
        var layouts = new JsonArray();
        foreach (var l in p["list_layout"].Arr())
        {
            var o = Pick(l, "id_layout", "image");
            var pins = new JsonArray();
            foreach (var pin in l["list_pinpoint"].Arr()) pins.Add(Pick(pin, "id_pinpoint", "id_target", "x", "y"));
            o["total_pinpoint"] = pins.Count.ToString(); o["list_pinpoint"] = pins;
            layouts.Add(o);
        }
        var project = ProjectSummary(p);
        project["list_360"] = outRooms; project["list_layout"] = layouts;
        return Page(new JsonArray(project), "0", "1", 1);
    }

    JsonObject Gallery(JsonArray projects, string id, Dictionary<string, string> q)
    {
        int limit = Num(q, "limit", 15, out string limitText);
        var p = projects.FirstOrDefault(x => S(x["id"]) == id);
        var all = (p?["gallery"]).Arr();
        var list = new JsonArray();
        foreach (var g in all.Take(limit))
        {
            var o = Pick(g, "id");
            o["project_name"] = S(p["name"]); o["client_name"] = S(p["client_name"]); o["is_free"] = S(p["is_free"]);
            list.Add(PickInto(o, g, "image", "thumbnail", "caption"));
        }
        if (list.Count == 0) return Error("project_gallery_not_found", "Project gallery not found");
        return Page(list, "0", limitText, all.Count);
    }

    JsonObject ProjectSummary(JsonNode p)
    {
        var o = Pick(p, ProjectFields);
        o["total_360"] = p["list_360"].Arr().Count.ToString();
        return o;
    }

    // Copies the named fields as strings. A file field holds a path relative to the data folder:
    // the output gets the file name, and a *_url with the server's address of that file.
    JsonObject Pick(JsonNode src, params string[] keys) => PickInto(new JsonObject(), src, keys);

    JsonObject PickInto(JsonObject o, JsonNode src, params string[] keys)
    {
        foreach (string k in keys)
        {
            string v = S(src?[k]);
            if (!FileFields.Contains(k)) { o[k] = v; continue; }
            string rel = v.Replace('\\', '/').TrimStart('/');
            o[k] = rel == "" ? "" : rel[(rel.LastIndexOf('/') + 1)..];
            o[k + "_url"] = rel == "" ? "" : BaseUrl + "/" + string.Join("/", rel.Split('/').Select(Uri.EscapeDataString));
        }
        return o;
    }

    // A query number as given, or the fallback where it is missing.
    static int Num(Dictionary<string, string> q, string key, int fallback, out string text)
    {
        text = q.GetValueOrDefault(key, fallback.ToString());
        return int.TryParse(text, out int value) ? value : fallback;
    }

    static JsonObject Page(JsonArray list, string offset, string limit, int total) => new()
    {
        ["status"] = "SUCCESS", ["message"] = "OK", ["offset"] = offset, ["limit"] = limit, ["dataTotal"] = total, ["data"] = list
    };
}
