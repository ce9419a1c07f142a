using System;
using System.IO;
using SA.Android.Vending.Billing;
using UnityEngine;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from the scene the host runs, with a fresh PlayerPrefs file.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string prefsPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");

    protected GameState game { get { return GameState.Instance; } }

    protected GameTest()
    {
        StartGame();
    }

    /// <summary>
    /// Builds the scene anew and runs its first frames; the prefs file is kept, as at a restart.
    /// </summary>
    protected void StartGame()
    {
        PlayerPrefs.path = prefsPath;
        SceneBuilder.Build();
        Frames(2);
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Frame();
    }

    protected static T Get<T>() where T : Component
    {
        return SceneBuilder.Find(typeof(T).Name).GetComponent<T>();
    }

    protected static GameObject Find(string name)
    {
        return SceneBuilder.Find(name);
    }

    public void Dispose()
    {
        AN_Billing.ResetForTests();
        File.Delete(prefsPath);
    }
}
