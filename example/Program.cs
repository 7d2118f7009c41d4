// The example: starts the game as the Unity player would and plays a script of input.
//
//   dotnet run --project example [-- SCRIPT] [--save DIR] [--frames N]
//
// Script (a file, or '-' for stdin), one command a line, '#' starts a comment:
//   wait N      run N frames with no input
//   tap X Y     tap at game coordinates (640x960, origin top-left)
//   back        press the back key
//   key K N     hold the direction key K (up, down, left, right) for N frames
//   type TEXT   type TEXT (the rest of the line, inner spaces kept) and Enter, in one frame
//   idle        run until the phase and the screen's text stay the same for 100 frames (at most 3000)
//   show        print the screen's text now
// Each address the game opens is printed ("open: URL"), as the log is.
// The run ends after a command in which the game called Application.Quit (prints "quit").
// With no script the game runs --frames frames (default 600). Each time the phase or the text
// on the screen changes, the frame, the phase and the text (with its position) are printed.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

class Program
{
	static Host host;
	static string last_screen = "";
	static int last_phase = -2;
	static int opened_urls = 0;

	static int Main(string[] args)
	{
		string script = null;
		string save = "run/save";
		int frames = 600;
		for (int i = 0; i < args.Length; i++) {
			if (args[i] == "--save" && i + 1 < args.Length) {
				save = args[++i];
			} else if (args[i] == "--frames" && i + 1 < args.Length) {
				frames = int.Parse(args[++i]);
			} else {
				script = args[i];
			}
		}
		Debug.Logged += line => Console.WriteLine("log: " + line);
		host = new Host(save);
		TextReader input = script == null ? null : (script == "-" ? Console.In : new StreamReader(script));
		if (input == null) {
			Run(frames);
			return 0;
		}
		string line;
		while ((line = input.ReadLine()) != null) {
			int hash = line.IndexOf('#');
			string[] w = (hash >= 0 ? line.Substring(0, hash) : line).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) {
				continue;
			}
			Console.WriteLine("> " + string.Join(" ", w));
			switch (w[0]) {
			case "wait":
				Run(int.Parse(w[1]));
				break;
			case "tap":
				host.Tap(int.Parse(w[1]), int.Parse(w[2]));
				Report();
				break;
			case "back":
				host.Back();
				Report();
				break;
			case "key":
				host.Press((KeyCode)Enum.Parse(typeof(KeyCode), w[1] + "Arrow", true), int.Parse(w[2]));
				Report();
				break;
			case "type":
				host.Type(TypedText(line, hash));
				Report();
				break;
			case "idle":
				Idle();
				break;
			case "show":
				last_screen = "";
				Report();
				break;
			default:
				Console.WriteLine("unknown command: " + w[0]);
				return 1;
			}
			if (Application.QuitRequested) {
				Console.WriteLine("frame " + host.frame + " quit");
				return 0;
			}
		}
		return 0;
	}

	// The text of a type command: the line after "type" and one space, up to the comment.
	static string TypedText(string line, int hash)
	{
		string text = (hash >= 0 ? line.Substring(0, hash) : line).TrimStart();
		text = text.Substring(4);
		return text.StartsWith(" ") ? text.Substring(1).TrimEnd() : text.TrimEnd();
	}

	static void Run(int frames)
	{
		for (int i = 0; i < frames; i++) {
			host.Frame();
			Report();
		}
	}

	static void Idle()
	{
		int same = 0;
		for (int i = 0; i < 3000 && same < 100; i++) {
			host.Frame();
			same = Report() ? 0 : same + 1;
		}
	}

	// Prints the phase and the screen's text when either changed; true when something did.
	static bool Report()
	{
		for (; opened_urls < Application.OpenedURLs.Count; opened_urls++) {
			Console.WriteLine("open: " + Application.OpenedURLs[opened_urls]);
		}
		string screen = string.Join("\n", host.Screen().ConvertAll(d => "    " + d));
		if (host.Phase == last_phase && screen == last_screen) {
			return false;
		}
		Console.WriteLine("frame " + host.frame + " phase " + host.Phase);
		if (screen != last_screen && screen.Length > 0) {
			Console.WriteLine(screen);
		}
		last_phase = host.Phase;
		last_screen = screen;
		return true;
	}
}
