// The start command: builds the scene, starts the server stand-in and reads typed commands from standard input, one a line.
// Options: --save DIR (where progress is kept; default: save/ in the repository), --offline (no server stand-in),
// --seed N (the same random draws on every run).
using System;
using System.IO;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string save = Path.Combine(Engine.ContentRoot, "save");
            bool online = true;
            int? seed = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--save")
                {
                    save = args[++i];
                }
                else if (args[i] == "--seed")
                {
                    seed = int.Parse(args[++i]);
                }
                else if (args[i] == "--offline")
                {
                    online = false;
                }
            }
            using (Session session = new Session(save, online, seed))
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    Console.WriteLine("> " + line);
                    try
                    {
                        if (!session.Execute(line))
                        {
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Error: " + e.Message);
                    }
                }
            }
            return 0;
        }
    }
}
