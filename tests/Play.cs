using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// runs the host in this process on typed commands, each test with a PlayerPrefs file of its own
static class Play
{
	/// <summary>
	/// Engine, Persistent and these fields are static, so tests run one at a time per the attribute
	/// above.
	/// </summary>
	public static string PrefsFile;

	public static void FreshPrefs()
	{
		// A new file per call, handed over through FL_PLAYERPREFS, so no run sees another test's
		// prefs.
		PrefsFile = Path.Combine(Path.GetTempPath(), "fl-test-" + Guid.NewGuid().ToString("N") + ".prefs");
		Environment.SetEnvironmentVariable("FL_PLAYERPREFS", PrefsFile);
	}

	public static string Run(string level, params string[] commands)
	{
		return Run(level, new StringReader(string.Join("\n", commands)));
	}

	// a run as a new start of the program: the weapons' shared clock of the last run is gone too
	public static string Run(string level, TextReader input)
	{
		StringWriter output = new StringWriter();
		Weapon.nextState = 0;
		Program.Run(level, input, output);
		return output.ToString();
	}

	// what the last `screen` command printed
	public static string[] Screens(string output)
	{
		// Entry 0 is the output before the first screen, so entry 1 is the first printout.
		return output.Split("> screen\n");
	}

	public static string LastScreen(string output)
	{
		int at = output.LastIndexOf("> screen\n", StringComparison.Ordinal);
		// 9 is the length of "> screen\n".
		string rest = output.Substring(at + 9);
		int next = rest.IndexOf("\n> ", StringComparison.Ordinal);
		return next < 0 ? rest : rest.Substring(0, next);
	}
}
