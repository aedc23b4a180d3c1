// The start: reads the options, starts the world and runs the player's commands (standard input or a script file).
using System;
using System.Globalization;
using System.IO;

public static class Program
{
    public const string Usage =
        "usage: Host [--data DIR] [--cloud DIR] [--frame-time SECONDS] [--store GooglePlay|iTunesAppStore|Amazon|MiMarket] [--script FILE]\n" +
        "commands, one a line (# starts a comment):\n" +
        "  wait SECONDS                 run frames for that much game time\n" +
        "  click PATH                   click an object by scene path, e.g. Chapters/Next; Name[N] picks the Nth (from 0) child of that name\n" +
        "  key NAME                     a key released next frame, e.g. key Escape\n" +
        "  touch X Y DX DY [X Y DX DY]  one or two touches at screen pixels (1920x1080) that moved by DX,DY, for one frame\n" +
        "  show                         the active objects as a tree, with position and rotation\n" +
        "  show PATH                    that object's components and their public and serialized fields\n" +
        "  quit";

    public static int Main(string[] args)
    {
        string data = "data", cloud = null, script = null;
        float frameTime = 0;
        AppStore? store = null;
        for (int i = 0; i < args.Length; i++)
        {
            // Takes the argument after an option as its value, or null when the option is the last
            // argument.
            string value = i + 1 < args.Length ? args[i + 1] : null;
            switch (args[i])
            {
                // Each option that takes a value skips past that value with i++.
                case "--data": data = value; i++; break;
                case "--cloud": cloud = value; i++; break;
                case "--script": script = value; i++; break;
                case "--frame-time":
                    // Parsing with the invariant culture makes "0.5" read the same way under any
                    // system locale.
                    frameTime = float.Parse(value, CultureInfo.InvariantCulture);
                    i++;
                    break;
                case "--store":
                    // Matching ignores case, so "amazon" selects Amazon.
                    store = Enum.Parse<AppStore>(value, true);
                    i++;
                    break;
                default:
                    Console.WriteLine(Usage);
                    // Any argument that is not a known option, "--help" and "-h" included, prints
                    // the usage text. The exit code is 0 for a help request and 1 otherwise.
                    return args[i] == "--help" || args[i] == "-h" ? 0 : 1;
            }
        }

        // Relative data and cloud paths are resolved against the current directory. A missing
        // cloud option stays null.
        World.Start(Path.GetFullPath(data), cloud == null ? null : Path.GetFullPath(cloud), frameTime, store);
        // Commands come from the script file when one is given, and from standard input otherwise.
        TextReader input = script != null ? new StreamReader(script) : Console.In;
        string line;
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and # comment lines are skipped without being echoed.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            // Reading stops early when Commands.Run returns false. Main returns 0 either way.
            if (!Commands.Run(line)) break;
        }
        return 0;
    }
}
