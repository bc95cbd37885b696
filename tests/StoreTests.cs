using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

// Sign in, sign out and the update check of the home screen, against the store/bucket/catalog stand-in.
public class StoreTests : IDisposable
{
    readonly string root = Path.Combine(Path.GetTempPath(), "store-" + Guid.NewGuid().ToString("N"));
    readonly StoreServer server;
    readonly AgeSelectorScript home;
    readonly DBManager db;
    readonly int customer;
    readonly string[] isbns;
    readonly long expiry = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600;

    public StoreTests()
    {
        Directory.CreateDirectory(root + "/data");
        Directory.CreateDirectory(root + "/store/catalog.example/Andantino/VAL");
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = new StoreServer(port, root + "/store");
        server.Start();
        customer = server.AddAccount("ana@example.org", "secret");
        Environment.SetEnvironmentVariable("UNITY_WWW_BASE", "http://127.0.0.1:" + port);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", root + "/data");
        EngineHost.Reset();

        GameState.Instance.ActiveUserLanguaje = "VAL";
        db = new DBManager();
        var create = db.CreateDatabase();
        while (create.MoveNext()) { }
        db.updateLanguaje();
        isbns = IdentificadoresAppScript.getIsbns();

        home = Scenes.Home();
        EngineHost.Step();
    }

    public void Dispose()
    {
        server.Stop();
        Environment.SetEnvironmentVariable("UNITY_WWW_BASE", null);
        Directory.Delete(root, true);
    }

    // Steps frames (the replies arrive in real time) until done() holds.
    static void Settle(Func<bool> done)
    {
        DateTime until = DateTime.UtcNow.AddSeconds(20);
        while (!done() && DateTime.UtcNow < until)
        {
            EngineHost.Step();
            Thread.Sleep(1);
        }
        Assert.True(done(), "the coroutine did not end");
    }

    void SignIn(string mail, string password)
    {
        home.mail.text = mail;
        home.password.text = password;
        home.login();
        EngineHost.Step();
        Settle(() => !home.userPanelState.activeSelf);
    }

    [Fact]
    public void UnknownUserOrWrongPasswordIsRefusedAndAnAccountWithoutPurchasesIsSaved()
    {
        SignIn("bob@example.org", "secret");
        Assert.Equal(Utilities.getLocalizedMessage("noExisteUsuario"), home.textPanelState.text);
        SignIn("ana@example.org", "wrong");
        Assert.Equal(Utilities.getLocalizedMessage("noExisteUsuario"), home.textPanelState.text);
        Assert.Null(db.getCurrentUser());

        SignIn("ana@example.org", "secret");
        Assert.Equal(Utilities.getLocalizedMessage("noCOmprasUsuario"), home.textPanelState.text);
        Assert.Equal("ana@example.org", db.getCurrentUser().email);
        Assert.Equal("VAL", db.getCurrentUser().version);
        Assert.Equal("ana", home.userTxt.text);
        Assert.Empty(db.getProducts());
    }

    [Fact]
    public void PurchasesOfThisEditionAreSavedOnThisDeviceAndReleasedAtSignOut()
    {
        string device = SystemInfo.deviceUniqueIdentifier;
        int first = server.AddOrderLine(customer, isbns[0], "Andantino 1", expiry, "a", "b", "c");
        int second = server.AddOrderLine(customer, isbns[1], "Andantino 2", expiry, "a", "b", "c", device);
        int english = server.AddOrderLine(customer, "9788491421849", "Andantino EN 1", expiry);

        SignIn("ana@example.org", "secret");
        Assert.Equal(Utilities.getLocalizedMessage("siComprasUser"), home.textPanelState.text);
        Assert.True(db.isPurchased(isbns[0]));
        Assert.True(db.isPurchased(isbns[1]));
        Metronomo saved = db.getProducts().Single(p => p.nbsi == isbns[0]);
        Assert.Equal(expiry.ToString(), saved.buffer);
        Assert.Equal(first.ToString(), saved.idDetail);
        Assert.Equal(2, db.getProducts().Count);
        Assert.Contains(device, server.Devices(first));
        Assert.Empty(server.Devices(english));

        home.goUser();
        Settle(() => !home.spinnerPanelState.activeSelf);
        Assert.DoesNotContain(device, server.Devices(first));
        Assert.DoesNotContain(device, server.Devices(second));
        Assert.Empty(db.getProducts());
        Assert.Null(db.getCurrentUser());
        Assert.Equal(Utilities.getLocalizedMessage("conectar"), home.userTxt.text);
    }

    [Fact]
    public void AnOrderLineOnFourOtherDevicesIsTooManyActivations()
    {
        int line = server.AddOrderLine(customer, isbns[0], "Andantino 1", expiry, "a", "b", "c", "d");
        db.saveLibroComprado(isbns[0], expiry.ToString(), line.ToString());

        SignIn("ana@example.org", "secret");
        Assert.Contains("activaciones", home.textPanelState.text);
        Assert.Contains("Andantino 1", home.textPanelState.text);
        Assert.False(db.isPurchased(isbns[0]));
        Assert.Equal(4, server.Devices(line).Length);
    }

    [Fact]
    public void SignInDeletesADownloadedBookOnlyWhenTheCatalogHasANewerVersion()
    {
        for (int book = 1; book <= 3; book++)
        {
            Directory.CreateDirectory(root + "/data/" + book + "_VAL");
            db.cuadernoDescargado(book + "_VAL", book == 1 ? 1 : 2);
        }
        File.WriteAllText(root + "/store/catalog.example/Andantino/VAL/Book1.json", "2");
        File.WriteAllText(root + "/store/catalog.example/Andantino/VAL/Book2.json", "2");

        SignIn("ana@example.org", "secret");
        Assert.False(Directory.Exists(root + "/data/1_VAL"));
        Assert.True(Directory.Exists(root + "/data/2_VAL"));
        Assert.True(Directory.Exists(root + "/data/3_VAL")); // no catalog entry: kept
    }
}
