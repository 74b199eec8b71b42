// Stand-in for the Unity player (not a Unity API): the console program a person runs. It loads the scene
// Boot (or --scene NAME), prints the active UI and takes one command a line on standard input.
using System;
using System.IO;

namespace PrivaNia.Player
{
    public static class Program
    {
        private const string Usage = "commands: click PATH | type PATH TEXT | submit PATH | toggle PATH | slide PATH VALUE | " +
            "key NAME | press PATH | drag X Y | release | wait SECONDS | show | quit";

        public static int Main(string[] args)
        {
            string scene = "Boot";
            string data = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
            string exports = Path.Combine(Directory.GetCurrentDirectory(), "Exports");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--scene": scene = args[i + 1]; break;
                    case "--data": data = args[i + 1]; break;
                    case "--exports": exports = args[i + 1]; break;
                    default:
                        Console.Error.WriteLine("usage: Player [--scene NAME] [--data DIR] [--exports DIR]");
                        return 2;
                }
            }
            using var session = new PlayerSession(data, exports);
            Console.WriteLine(Usage);
            Console.Write(session.Start(scene));
            string line;
            while (!session.HasQuit && (line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                Console.Write(session.Do(line));
            }
            return 0;
        }
    }
}
