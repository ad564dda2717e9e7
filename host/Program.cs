using System;
using UnityStandIn;

namespace Genome3D.Host
{
    // Starts the first scene (or the one given with --scene NAME), then runs one typed command a line from standard input.
    static class Program
    {
        static int Main(string[] args)
        {
            int index = Array.IndexOf(args, "--scene");
            string scene = index >= 0 && index + 1 < args.Length ? args[index + 1] : "DownloadDiseaseSearchFiles_GV";
            Host host = new Host();
            host.Start(scene);
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                // A command that can't be carried out (no object at a path, a bad argument) is answered, and the program goes on
                string output;
                try
                {
                    output = host.Run(line);
                }
                catch (ArgumentException e)
                {
                    output = e.Message;
                }
                if (output.Length > 0)
                    Console.WriteLine(output);
            }
            return 0;
        }
    }
}
