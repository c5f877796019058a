// Stand-in for the Android system's part: starts the app from the phone file, then reads the host's
// commands from standard input, one a line, printing the screen after each.
using System;

namespace AndroidHost
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			var host = Host.Start(args.Length > 0 ? args[0] : "stubs/AndroidHost/phone.json");
			Console.WriteLine(host.Screen());
			string line;
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			{
				if (line.Trim().Length == 0)
				{
					continue;
				}
				Console.WriteLine("> " + line);
				Console.WriteLine(host.Run(line));
			}
		}
	}
}
