// The host example: plays the Android device for the app. It reads one command a line from standard input.
using System;

namespace AndroidHost
{
    public static class Program
    {
        /// <summary>[--server URL] (default: the app's default, http://127.0.0.1:5080) [--no-server] (one runs there already).</summary>
        public static int Main(string[] args)
        {
            var url = FleetServer.FleetServerApp.DefaultUrl;
            var startServer = true;
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--server" when i + 1 < args.Length: url = args[++i]; break;
                    case "--no-server": startServer = false; break;
                    default: Console.Error.WriteLine("usage: AndroidHost [--server URL] [--no-server]"); return 2;
                }
            }
            using var device = new Device();
            Write(device.Start(url, startServer));
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                Write(device.Run(line));
            foreach (var e in device.Errors)
                Console.Error.WriteLine(e);
            return 0;
        }

        private static void Write(string text)
        {
            if (text.Length > 0)
                Console.WriteLine(text);
        }
    }
}
