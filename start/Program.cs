/*
 * The start: boots the game as its host would (settings, boot scene, player loop) and reads typed commands from
 * standard input in place of the touch screen, printing what each shows. Ends with exit code 0 on quit or end of input.
 */
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		Settings settings = Settings.FromEnvironment();
		Session session = new Session(settings);
		session.RealTime = true;
		Console.WriteLine("ready: type wait SECONDS, tap [X Y], press [X Y], release, click NAME [N], type TEXT, back, screen, open URL, quit");
		string line;
		while (!session.Quit && (line = Console.ReadLine()) != null)
		{
			Console.Write(session.Execute(line));
		}
		if (!session.Quit)
			session.Execute("quit");
		return 0;
	}
}
