using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test: a fresh engine world, its own save folder, the game started as the player starts it.
public abstract class GameTest : IDisposable
{
	protected readonly string SaveDir;
	protected PlayerHost Host;

	protected GameTest()
	{
		// Each test gets its own save folder, set before the host starts, so that profiles.xml
		// never passes from one test to another.
		SaveDir = Path.Combine(Path.GetTempPath(), "hidden-island-tests", Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("HIDDEN_ISLAND_SAVE_DIR", SaveDir);
		// These statics outlive a test, which is also why tests are kept from running in parallel.
		TrophyRoom.TrophyAdd = 0;
		MapScene.EngGameMode = false;
		MapScene.ShowHelpWindow = false;
		Host = new PlayerHost();
	}

	// Starts the player again on the same save folder.
	protected void Restart()
	{
		// The engine world and SaveDir are kept, unlike in a new test.
		Host = new PlayerHost();
	}

	// A current profile at the given scenario place, and that level opened as the scenario opens it.
	protected void Play(int chapter, int level)
	{
		GameRoot.Profiles.CreateProfile("tester", true);
		GameRoot.Profiles.Current.Chapter = chapter;
		GameRoot.Profiles.Current.Level = level;
		GameRoot.ScenarioProgress();
		Host.Wait(1);
	}

	// The first live component of that type (a scene, a window), or null.
	protected static T Find<T>() where T : Component
	{
		foreach (GameObject o in Engine.AllObjects)
		{
			T c = o.GetComponent<T>();
			if (c != null)
				return c;
		}
		return null;
	}

	public void Dispose()
	{
		// Clears the engine world. The save folder is left in the temp folder.
		Engine.Reset();
	}
}
