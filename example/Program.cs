// Starts the plug-in and its world, then reads commands, one a line, from the script file named on
// the command line or from standard input ('#' starts a comment). See README.md for the commands.
using System;
using System.IO;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            var host = new Host();
            host.Start(Directory.GetCurrentDirectory());
            string line;
            while (!host.Quit && (line = input.ReadLine()) != null)
            {
                host.Run(line);
            }
            if (!host.Quit) host.Run("quit");
            return 0;
        }
    }
}
