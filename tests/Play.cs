// Test helpers: each test starts a fresh world on a fresh data folder through the start (World.Start)
// and drives it as a player would.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play : IDisposable
{
    protected readonly string Data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    protected string Cloud => Path.Combine(Data, "cloud");

    // A fresh world; with a second launch the first-start path is passed over, so the Menu opens.
    protected void Launch(bool menu = false, AppStore? store = null)
    {
        if (menu)
        {
            World.Start(Data, Cloud, 0, store);
            Engine.Run(8);
        }
        World.Start(Data, Cloud, 0, store);
        Engine.Run(8);
    }

    protected static GameObject Find(string path)
    {
        var go = Engine.Find(path);
        Assert.True(go != null, "no object at " + path);
        return go;
    }

    protected static void Click(string path, float wait = 1f)
    {
        Engine.Click(Find(path));
        Engine.Run(wait);
    }

    public void Dispose()
    {
        try { Directory.Delete(Data, true); } catch (IOException) { }
    }
}
