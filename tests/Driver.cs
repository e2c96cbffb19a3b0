using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the example host: a fresh start in its own data folder, then command lines, returning what they printed.
public static class Driver
{
    public static string Data;

    public static void Start(bool mobile = false)
    {
        Data = Path.Combine(Path.GetTempPath(), "platformer-tests", Guid.NewGuid().ToString("N"));
        Program.Setup(Data, mobile);
    }

    public static string Run(params string[] lines)
    {
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try
        {
            foreach (string line in lines)
                Commands.Execute(line);
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    // Writes a level file as the editor saves it: cell -> (category, prefab, theme).
    public static void SaveLevel(string name, params (int x, int y, int category, int prefab, int theme)[] cells)
    {
        Dictionary<CellPoint, ObjectData> level = new Dictionary<CellPoint, ObjectData>();
        foreach (var c in cells)
            level.Add(new CellPoint(c.x, c.y), new ObjectData(new ObjectIDs(c.category, c.prefab, c.theme)));
        using (FileStream stream = new FileStream(Path.Combine(Data, name + ".txt"), FileMode.Create))
            new BinaryFormatter().Serialize(stream, level);
    }
}
