// Stand-in for the Unity player: one command a line on standard input until quit, end of input or Application.Quit.
using System;

public static class Program
{
    public static void Main()
    {
        PlayerHost host = new PlayerHost();
        string line;
        while (!UnityEngine.Application.IsQuitting && (line = Console.ReadLine()) != null)
            if (!host.Run(line)) break;
    }
}
