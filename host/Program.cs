// Console start: boots the game, then runs one typed command a line until "quit" or the end of input.
using System;

public static class Program
{
	public static void Main()
	{
		Console.Write(Host.Start());
		for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
			Console.Write(Host.Command(line));
	}
}
