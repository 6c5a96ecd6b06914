using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the player program does, on a save file of the test's own.
/// </summary>
public abstract class TestGame : IDisposable
{
	protected readonly string prefsFile = Path.Combine(Path.GetTempPath(), "hunt-test-" + Guid.NewGuid().ToString("N") + ".prefs");

	protected void Start()
	{
		Program.Start(prefsFile);
	}

	protected void Play(params string[] commands)
	{
		foreach (string command in commands)
		{
			Program.Execute(command);
		}
	}

	protected static T Find<T>(string name) where T : Component
	{
		GameObject go = Engine.Find(name);
		return go != null ? go.GetComponent<T>() : null;
	}

	/// <summary>What the player's show command prints.</summary>
	protected static string Screen()
	{
		return Program.Show();
	}

	protected static PersistenceManager Save
	{
		get { return Singleton<PersistenceManager>.instance; }
	}

	public void Dispose()
	{
		Engine.Reset(null);
		File.Delete(prefsFile);
	}
}
