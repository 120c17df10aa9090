// Small working replacement (stand-in) of the app's web API, for local runs and tests.
// Usage: ApiServer <port> <dataDir>
namespace ApiServer;

public static class Program
{
    public static int Main(string[] args)
    {
        var server = new Server(int.Parse(args[0]), args[1]);
        server.Start();
        Console.WriteLine("ApiServer listening on " + server.BaseUrl);
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }
}
