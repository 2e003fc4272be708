using System;
using System.IO;

/// <summary>
/// The game's start: boots to StartGame, then runs the commands of the file named by the first
/// argument, or of standard input, one per line, printing what they answer.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        HostGame game = new HostGame();
        game.Boot();
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        string line;
        while (!game.Quit && (line = input.ReadLine()) != null)
        {
            string command = line.Trim();
            if (command.Length == 0 || command.StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + command);
            string output = game.Execute(command);
            if (output.Length > 0)
            {
                Console.Write(output.EndsWith("\n") ? output : output + "\n");
            }
        }
        return 0;
    }
}
