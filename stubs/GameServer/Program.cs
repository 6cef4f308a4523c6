// Stand-in for the game's server, as a program: `--port N` (default 5080, 0 = a free port) and `--version N`
// (the VersionId it expects, default 2); prints its base URL and runs until killed.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 5080;
			long version = 2;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--port") port = int.Parse(args[i + 1]);
				else if (args[i] == "--version") version = long.Parse(args[i + 1]);
			}
			Server server = Server.Start(port, version);
			Console.WriteLine(server.BaseUrl);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
