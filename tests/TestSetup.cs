using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

// Shared setup of the tests: a fresh data folder on a reset engine, the stored edition, the store stand-in.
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

    // The tables made and the edition stored, as the versions scene leaves them.
    public static DBManager StoreEdition(string edition)
    {
        GameState.Instance.ActiveUserLanguaje = edition;
        DBManager db = new DBManager();
        var create = db.CreateDatabase();
        while (create.MoveNext()) { }
        db.updateLanguaje();
        return db;
    }

    // The store/bucket/catalog stand-in on a free port, with the code's https addresses sent to it.
    public static StoreServer StartStore(string folder)
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        StoreServer server = new StoreServer(port, folder);
        server.Start();
        Environment.SetEnvironmentVariable("UNITY_WWW_BASE", "http://127.0.0.1:" + port);
        return server;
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
