// The start: `dotnet run --project Example [-- --vr]`, then one command a line on standard input.
using System;
using System.Linq;

public static class Program
{
    public static void Main(string[] args)
    {
        Host.Start(args.Contains("--vr"));
        Console.WriteLine(Host.Run("screen"));
        for (string line; (line = Console.ReadLine()) != null;)
        {
            try { Console.WriteLine(Host.Run(line)); }
            catch (Exception e) { Console.WriteLine("! " + (e.InnerException ?? e).Message); }
        }
    }
}
