// The short start of the stand-in host: set up the platform and services, start the app as the
// Android head would, then run the user's commands (see README) and print what shows.
using System;
using System.Linq;

namespace Sidereal.Host
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (var host = new Host())
            {
                host.Start();
                host.Loop.Run(TimeSpan.FromSeconds(2));
                for (var i = 0; i < args.Length; i++)
                {
                    var takesArgument = !new[] { "pin", "sleep", "resume" }.Contains(args[i]);
                    host.Do(args[i], takesArgument ? args[++i] : null);
                }
                foreach (var line in host.Screen())
                    Console.WriteLine(line);
            }
        }
    }
}
