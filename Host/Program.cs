// Host's entry point: dotnet run --project Host [-- input-file] [--scene Name]
// Reads the player's input a line at a time from the file, or else from standard input; the end
// of the input quits as Unity does on exit.
using System;
using System.IO;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = "BootStrap";
            TextReader input = Console.In;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--scene")
                {
                    scene = args[++i];
                }
                else
                {
                    input = new StreamReader(args[i]);
                }
            }
            GameHost host = GameHost.Boot(scene);
            string line;
            while ((line = input.ReadLine()) != null)
            {
                try
                {
                    if (!host.Execute(line))
                    {
                        break;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine($"host: {e.Message}");
                }
            }
            host.Quit();
            return 0;
        }
    }
}
