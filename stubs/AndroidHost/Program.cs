// The host example: plays the Android device for the app. It reads one command a line from standard input.
using System;

namespace AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var command = line.Trim();
                if (command == "quit")
                    break;
                if (command.Length > 0)
                    Console.WriteLine("unknown command: " + command);
            }
            return 0;
        }
    }
}
