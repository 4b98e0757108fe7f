using System;
using System.IO;

public static class Program
{
	/// <summary>
	/// dotnet run --project example -- SCENE, then the host's commands on standard input.
	/// </summary>
	public static int Main(string[] args)
	{
		if (args.Length != 1 || !Scenes.all.ContainsKey(args[0]))
		{
			Console.Error.WriteLine("usage: dotnet run --project example -- SCENE");
			Console.Error.WriteLine("scenes: " + string.Join(", ", Scenes.all.Keys));
			return 2;
		}
		var host = new Host(args[0]);
		string line;
		while ((line = Console.ReadLine()) != null)
			if (!host.Execute(line, Console.Out)) break;
		return 0;
	}
}
