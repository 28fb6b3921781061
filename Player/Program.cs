// The start: the host's part of the game. It sets up the engine stand-in, builds the scenes in code,
// runs the frames and takes a player's commands, one a line, from standard input or a file:
//   tap X Y | drag X1 Y1 X2 Y2 | click PATH | key escape | wait SECONDS | pause | resume | screen
// Settings (environment): GAME_DATA_DIR, GAME_SERVER_URL, GAME_RANDOM_SEED, GAME_AD_FILL, GAME_DEVICE_ID,
// GAME_DAILY_PUSH, GAME_CAMPAIGN, GAME_RESOURCES_DIR; the game's language follows LANG.
using System;
using System.IO;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
			var runner = new Runner();
			runner.Start();
			string line;
			while ((line = input.ReadLine()) != null && !runner.Quit)
			{
				string output = runner.Execute(line);
				if (!string.IsNullOrEmpty(output)) Console.Out.Write(output);
				Console.Out.Flush();
			}
			return 0;
		}
	}
}
