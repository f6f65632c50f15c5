// The example: the host's part of the FIRE simulation on the stand-in engine.
// Usage: dotnet run --project example [DATA_FOLDER] < example/session.txt
using System;
using System.IO;

public static class Program
{
    public static int Main(string[] args)
    {
        string dataPath = args.Length > 0 ? args[0]
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FIRE Simulation");
        var host = new Host(dataPath);
        string line;
        while (!host.quit && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length > 0 && !line.TrimStart().StartsWith("#")) Console.WriteLine("> " + line.Trim());
            try
            {
                string output = host.Execute(line);
                if (output != null) Console.WriteLine(output);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"error: {e.GetType().Name}: {e.Message}");
            }
        }
        return 0;
    }
}
