using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the example does (Host: the scene, Start, Update each frame) with a save
// folder of its own, and reaches the game's private members the way the tests need.
static class Game
{
	public static string NewSaveFolder()
	{
		return Path.Combine(Path.GetTempPath(), "gamesystem-tests", Guid.NewGuid().ToString("N"));
	}

	// gameSystem's statics as a new process has them, kept before any game runs.
	static readonly Dictionary<FieldInfo, object> fresh_statics = new Dictionary<FieldInfo, object>();

	static Game()
	{
		foreach (FieldInfo f in typeof(gameSystem).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
			if (!f.IsLiteral) {
				fresh_statics[f] = Copy(f.GetValue(null));
			}
		}
	}

	static object Copy(object v)
	{
		Array a = v as Array;
		if (a == null) {
			return v;
		}
		Array c = (Array)a.Clone();
		if (a.Rank == 1 && a.GetType().GetElementType().IsArray) {
			for (int i = 0; i < a.Length; i++) {
				c.SetValue(Copy(a.GetValue(i)), i);
			}
		}
		return c;
	}

	// A fresh start of the program: gameSystem's statics as a new process has them.
	public static Host Start(string save_folder = null)
	{
		foreach (KeyValuePair<FieldInfo, object> e in fresh_statics) {
			if (e.Key.IsInitOnly) {
				Array now = e.Key.GetValue(null) as Array;
				if (now != null && now.Rank == 1 && !now.GetType().GetElementType().IsArray) {
					Array.Copy((Array)e.Value, now, now.Length);
				}
			} else {
				e.Key.SetValue(null, Copy(e.Value));
			}
		}
		return new Host(save_folder ?? NewSaveFolder());
	}

	public static bool RunUntil(Host host, Func<bool> done, int max_frames)
	{
		for (int i = 0; i < max_frames; i++) {
			if (done()) {
				return true;
			}
			host.Frame();
		}
		return done();
	}

	public static Host AtTitle(string save_folder = null)
	{
		Host host = Start(save_folder);
		Assert.True(RunUntil(host, () => host.Phase == 7, 1200), "the title is reached; phase " + host.Phase);
		host.Wait(60);
		return host;
	}

	// New Game from the title (terms accepted, Normal or Hard) up to the field of the first map.
	public static Host Field(string save_folder = null, bool hard = false)
	{
		Host host = AtTitle(save_folder);
		host.Tap(300, 580);
		Assert.True(RunUntil(host, () => host.Phase == 113, 100));
		host.Wait(10);
		host.Tap(320, 755);
		Assert.True(RunUntil(host, () => host.Phase == 57, 100));
		host.Wait(30);
		int x = hard ? 470 : 160;
		host.Tap(x, 540);
		host.Wait(5);
		host.Tap(x, 540);
		Assert.True(RunUntil(host, () => host.Phase == 13, 300), "the field is reached; phase " + host.Phase);
		host.Wait(10);
		return host;
	}

	// Plays a script of example/scripts as the example does; at the n-th 'show' calls at_show(n).
	public static void Play(Host host, string script, Action<int> at_show)
	{
		string dir = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "GameSystem.slnx"))) {
			dir = Path.GetDirectoryName(dir);
		}
		int shows = 0;
		foreach (string raw in File.ReadAllLines(Path.Combine(dir, "example", "scripts", script))) {
			int hash = raw.IndexOf('#');
			string[] w = (hash >= 0 ? raw.Substring(0, hash) : raw).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) {
				continue;
			}
			switch (w[0]) {
			case "wait": host.Wait(int.Parse(w[1])); break;
			case "tap": host.Tap(int.Parse(w[1]), int.Parse(w[2])); break;
			case "back": host.Back(); break;
			case "show": at_show(shows++); break;
			default: throw new NotSupportedException(w[0]);
			}
		}
	}

	public static object Call(gameSystem game, string name, params object[] args)
	{
		foreach (MethodInfo m in typeof(gameSystem).GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
			if (m.Name == name && m.GetParameters().Length == args.Length) {
				try {
					return m.Invoke(m.IsStatic ? null : game, args);
				} catch (TargetInvocationException e) {
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
		}
		throw new MissingMethodException("gameSystem", name);
	}

	public static T Get<T>(gameSystem game, string name)
	{
		FieldInfo f = typeof(gameSystem).GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
		return (T)f.GetValue(f.IsStatic ? null : game);
	}
}
