// The host program: loads "Menu" and reads one command a line (typed, piped or from a file) until quit,
// or until the game asks the player to quit (Application.Quit), as a phone closes the game there.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Host.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string output = Host.Run(line);
            if (output == null) break;
            Console.Write(output);
            if (Application.quitRequested) break;
        }
    }
}
