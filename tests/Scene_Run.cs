using System.IO;
using Xunit;

// The engine stand-in keeps one player loop, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives a scene of the example host with the host's own commands.
/// </summary>
static class Scene_Run
{
	public static string Run(this Host host, params string[] lines)
	{
		var output = new StringWriter();
		foreach (string line in lines) host.Execute(line, output);
		return output.ToString();
	}
}
