// The start: builds the game's one scene, runs the frame loop and reads typed commands from standard input.
using System;
using System.IO;

public static class Program
{
    public static void Main()
    {
        var host = new Host(Path.Combine(AppContext.BaseDirectory, "data"), Console.Out);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!host.Execute(line))
            {
                break;
            }
        }
        host.Quit();
    }
}
