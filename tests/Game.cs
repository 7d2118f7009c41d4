using System;
using System.IO;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the example does (Host: the scene, Start, Update each frame) with a save
// folder of its own, and reaches the game's private members the way the tests need.
static class Game
{
	public static Host Start()
	{
		string dir = Path.Combine(Path.GetTempPath(), "gamesystem-tests", Guid.NewGuid().ToString("N"));
		return new Host(dir);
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

	public static Host AtTitle()
	{
		Host host = Start();
		Assert.True(RunUntil(host, () => host.Phase == 7, 1200), "the title is reached; phase " + host.Phase);
		host.Wait(60);
		return host;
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
