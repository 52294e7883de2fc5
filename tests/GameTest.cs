using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is static: tests run one at a time, each on a new world and a new data folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	protected string output;

	protected GameTest() { Directory.CreateDirectory(dataDir); output = Host.Start(dataDir); }

	public void Dispose() { Engine.Reset(); Directory.Delete(dataDir, true); }

	// Runs typed commands as a player would and keeps what they printed.
	protected string Do(params string[] commands)
	{
		output = string.Concat(commands.Select(Host.Command));
		return output;
	}

	protected static T Get<T>(string path) where T : Component => Host.Find(path).GetComponent<T>();

	protected static bool Active(string path) => Host.Find(path).activeInHierarchy;

	protected static int Pending(InventoryType t) => Game.stats.GetPendingInventory(t);

	// Taps the screen where a world point shows.
	protected string TapAt(Vector3 world)
	{
		Vector3 s = Host.ScreenPos(world);
		return Do(FormattableString.Invariant($"tap {s.x:0.#} {s.y:0.#}"));
	}

	// Runs frames until cond holds, for at most the given seconds; says whether it held.
	protected bool Until(Func<bool> cond, float seconds)
	{
		for (int i = 0; i < seconds * 60 && !cond(); i++) Host.Command("wait 0.017");
		return cond();
	}

	// Starts the program again on a saved profile (the ints the game keeps in PlayerPrefs).
	protected void Profile(params (string key, int value)[] prefs)
	{
		foreach (var p in prefs) PlayerPrefs.SetInt(p.key, p.value);
		output = Host.Start(dataDir);
	}

	// Plays from the map into the mission at index idx, through its intro.
	protected void Play(int idx)
	{
		Do("send HUD/FE/MapPanel/Missions/Mission" + idx + " OnPlayClicked", "wait 1", "send HUD/LevelIntro Dismiss", "wait 1");
	}

	// The first mission, its intro and intro dialog (two lines) passed.
	protected void PlayCity()
	{
		Play(0);
		Do("tap 640 360", "tap 640 360");
	}

	protected static Entity ZombieOf(string gate) => Game.entities.entities.First(e => e.zombie != null && e.spawnGate.name == gate);
}
