// Starts the game and reads the player's input, a command a line, until standard input ends.
using System;

public static class Program
{
    public static void Main()
    {
        Commands.Launch();
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Console.WriteLine("> " + line);
            var output = Commands.Execute(line);
            if (output != null) Console.WriteLine(output);
        }
    }
}
