// Stand-in for the app's content server: serves a folder of pictures until killed.
using System;
using System.Threading;

static class Program
{
    static void Main(string[] args)
    {
        if (args.Length < 1) { Console.Error.WriteLine("usage: Server FOLDER [PORT]"); Environment.Exit(2); }
        using (var s = new ContentServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 8080))
        {
            Console.WriteLine($"content server on 127.0.0.1:{s.Port} serving {args[0]}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
