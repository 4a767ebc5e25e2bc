// The console host: does the part Unity's player does. It builds each level's objects, runs the
// frames, turns typed commands into input and prints what the screen shows.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// The only key names hold, release and press accept; any other name throws FormatException,
	/// which Run reports as an error line.
	/// </summary>
	static readonly string[] keys = { "w", "a", "s", "d", "r", "space", "escape", "return", "mouse0", "mouse1" };

	public static int Main(string[] args)
	{
		Run(args.Length > 0 ? args[0] : "Menu", Console.In, Console.Out);
		return 0;
	}

	public static void Run(string level, TextReader input, TextWriter output)
	{
		// Output is routed to the writer before Register and Boot, so anything the engine writes
		// from then on reaches it.
		Engine.Output = output.WriteLine;
		Levels.Register();
		Engine.Boot(level);
		string line;
		// Reading stops at end of input, at a "quit" line, or once the engine requests quitting.
		// Blank lines and lines starting with # are skipped without an echo.
		while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			output.WriteLine("> " + line);
			if (line == "quit") break;
			// Only number and key parse failures and missing arguments are reported and skipped;
			// any other exception ends the run.
			try
			{
				Execute(line, output);
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
			{
				output.WriteLine("error: " + line);
			}
		}
		if (Engine.QuitRequested) output.WriteLine("quit");
	}

	static float Number(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	static string Key(string key)
	{
		if (Array.IndexOf(keys, key) < 0) throw new FormatException();
		return key;
	}

	static void Execute(string line, TextWriter output)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// Rest is everything after the command word, so "click" and "type" keep their inner
		// spaces.
		string rest = line.Substring(words[0].Length).Trim();
		switch (words[0])
		{
			case "wait":
				// Seconds become a rounded frame count, and the loop stops early on a quit
				// request. At 30 frames per second, "wait 0.5" runs 15 frames.
				for (int n = (int)Math.Round(Number(rest) * Engine.FramesPerSecond); n > 0 && !Engine.QuitRequested; n--) Engine.Frame();
				break;
			case "hold": Engine.Hold(Key(rest)); break;
			case "release": Engine.Release(Key(rest)); break;
			case "press": Engine.Press(Key(rest)); break;
			// "mouse" and "slider" need two more words; with fewer, the IndexOutOfRangeException
			// is reported as an error.
			case "mouse": Engine.Mouse(Number(words[1]), Number(words[2])); break;
			case "wheel": Engine.Wheel(Number(rest)); break;
			case "click": Engine.Click(rest); break;
			case "slider": Engine.Slider((int)Number(words[1]), Number(words[2])); break;
			case "type": Engine.Type(rest); break;
			case "screen":
				foreach (string item in Engine.ScreenLines()) output.WriteLine(item);
				break;
			case "sounds":
				output.WriteLine("sounds: " + string.Join(", ", Engine.Played));
				// Clearing after printing means each "sounds" command lists only what played since
				// the previous one.
				Engine.Played.Clear();
				break;
			default:
				throw new FormatException();
		}
	}
}
