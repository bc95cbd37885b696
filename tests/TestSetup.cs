using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// Shared setup of the tests: a fresh data folder on a reset engine, and frames until a screen settles.
static class TestSetup
{
    public static string FreshDataFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "data-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
        EngineHost.Reset();
        return dir;
    }

    // Steps frames (replies and files arrive in real time) until done() holds, or fails after a while.
    public static void Settle(Func<bool> done, double seconds = 20)
    {
        DateTime until = DateTime.UtcNow.AddSeconds(seconds);
        do
        {
            EngineHost.Step();
            Thread.Sleep(1);
        }
        while (!done() && DateTime.UtcNow < until);
        Assert.True(done(), "the screen did not get there");
    }
}
