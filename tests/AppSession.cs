using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the app as a user starts it: the API stand-in on a free loopback port with a copy of
/// its data, a copy of the database in a temporary working folder, persistentDataPath there too,
/// and the host started on the App scene.
/// </summary>
public abstract class AppSession : IDisposable
{
    static readonly string repo = FindRepo();
    readonly string previousFolder = Directory.GetCurrentDirectory();
    protected readonly string folder = Path.Combine(Path.GetTempPath(), "app-test-" + Guid.NewGuid().ToString("N"));
    protected readonly ApiServer.Server server;

    protected AppSession()
    {
        CopyFolder(Path.Combine(repo, "stubs", "ApiServer", "data"), Path.Combine(folder, "data"));
        Directory.CreateDirectory(Path.Combine(folder, "Assets", "StreamingAssets"));
        File.Copy(Path.Combine(repo, "Assets", "StreamingAssets", "kunkun.db"), Path.Combine(folder, "Assets", "StreamingAssets", "kunkun.db"));
        Directory.SetCurrentDirectory(folder);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(folder, "persistent"));
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = new ApiServer.Server(port, Path.Combine(folder, "data"));
        server.Start();
        Environment.SetEnvironmentVariable("WWW_URL_MAP", "https://app360.example=" + server.BaseUrl + ";http://www.sandbox.example=" + server.BaseUrl);
        Host.Start(false);
    }

    /// <summary>A command as a user types it at the host; returns what changed on screen.</summary>
    protected static string Run(string command) => Host.Run(command);

    protected static string Print(string member) => Host.Run("print " + member);

    protected static string Card(string projectName) => "\"Canvas/PageListProyek/PanelContent/mask/Container/ObjectProject~" + projectName + "\"";

    protected static bool Shown(string path) => GameObject.Find(path) is GameObject go && go.activeInHierarchy;

    protected static void SignIn(string user = "andi", string password = "andi123")
    {
        Run("type Canvas/PageSignIn/InputUsername " + user);
        Run("type Canvas/PageSignIn/InputPassword " + password);
        Run("LoginManager.Login");
    }

    /// <summary>Signs in, opens the list and downloads a project's 360 content.</summary>
    protected static void DownloadProject(string projectName)
    {
        SignIn();
        Run("HelperManager.ChangeMenu PageListProyek");
        string id = "\"Canvas/PageListProyek/PanelContent/mask/Container/ObjectProject~" + projectName + "/IdProject\"";
        Run("ListProjectManager.DownloadProject " + id);
    }

    /// <summary>No script threw along the way (Unity would have logged it as an error).</summary>
    public void Dispose()
    {
        List<Exception> errors = EngineHost.Errors.ToList();
        server.Dispose();
        EngineHost.Reset();
        Directory.SetCurrentDirectory(previousFolder);
        try { Directory.Delete(folder, true); } catch (IOException) { }
        Assert.Empty(errors);
    }

    static string FindRepo()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "Assembly-CSharp.csproj"))) dir = dir.Parent;
        return dir.FullName;
    }

    static void CopyFolder(string from, string to)
    {
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
    }
}
