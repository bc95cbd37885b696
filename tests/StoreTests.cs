using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Sign in, sign out and the update check of the home screen, against the store/bucket/catalog stand-in.
public class StoreTests : IDisposable
{
    readonly string root = Path.Combine(Path.GetTempPath(), "store-" + Guid.NewGuid().ToString("N"));
    readonly string data;
    readonly StoreServer server;
    readonly AgeSelectorScript home;
    readonly DBManager db;
    readonly int customer;
    readonly string[] isbns;
    /// <summary>
    /// An hour ahead, in Unix seconds, used as the expiry of every order line.
    /// </summary>
    readonly long expiry = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600;

    public StoreTests()
    {
        Directory.CreateDirectory(root + "/store/catalog.example/Andantino/VAL");
        server = Program.StartStore(root + "/store");
        customer = server.AddAccount("ana@example.org", "secret");
        data = TestSetup.FreshDataFolder();
        db = Program.StoreEdition("VAL");
        isbns = IdentificadoresAppScript.getIsbns();

        home = Scenes.Home();
        EngineHost.Step();
    }

    public void Dispose()
    {
        server.Stop();
        Environment.SetEnvironmentVariable("UNITY_WWW_BASE", null);
        Directory.Delete(root, true);
        Directory.Delete(data, true);
    }

    void SignIn(string mail, string password)
    {
        home.mail.text = mail;
        home.password.text = password;
        home.login();
        EngineHost.Step();
        TestSetup.Settle(() => !home.userPanelState.activeSelf);
    }

    [Fact]
    public void UnknownUserOrWrongPasswordIsRefusedAndAnAccountWithoutPurchasesIsSaved()
    {
        SignIn("bob@example.org", "secret");
        // An unknown mail and a wrong password give the same message, and no user is saved.
        Assert.Equal(Utilities.getLocalizedMessage("noExisteUsuario"), home.textPanelState.text);
        SignIn("ana@example.org", "wrong");
        Assert.Equal(Utilities.getLocalizedMessage("noExisteUsuario"), home.textPanelState.text);
        Assert.Null(db.getCurrentUser());

        // The account has no purchases. It is still saved, with VAL as its version, the button
        // shows ana, and no product is stored.
        SignIn("ana@example.org", "secret");
        Assert.Equal(Utilities.getLocalizedMessage("noCOmprasUsuario"), home.textPanelState.text);
        Assert.Equal("ana@example.org", db.getCurrentUser().email);
        Assert.Equal("VAL", db.getCurrentUser().version);
        Assert.Equal("ana", home.userTxt.text);
        Assert.Empty(db.getProducts());

        // Only the store's password hash is kept, and the next home screen signs in again with it.
        Assert.NotEqual("secret", db.getCurrentUser().pass);
        // After Reset, a new home screen signs in by itself from the saved user and reaches the
        // same no-purchases message.
        EngineHost.Reset();
        AgeSelectorScript again = Scenes.Home();
        EngineHost.Step();
        TestSetup.Settle(() => !again.userPanelState.activeSelf);
        Assert.Equal(Utilities.getLocalizedMessage("noCOmprasUsuario"), again.textPanelState.text);
    }

    [Fact]
    public void PurchasesOfThisEditionAreSavedOnThisDeviceAndReleasedAtSignOut()
    {
        string device = SystemInfo.deviceUniqueIdentifier;
        // There are three lines: the first VAL code, the second VAL code already on this device,
        // and an EN code.
        int first = server.AddOrderLine(customer, isbns[0], "Libro 1", expiry, "a", "b", "c");
        int second = server.AddOrderLine(customer, isbns[1], "Libro 2", expiry, "a", "b", "c", device);
        int english = server.AddOrderLine(customer, "9788491421849", "Libro EN 1", expiry);

        // Both VAL purchases are saved with the line's expiry and id, this device is added to the
        // first line, and the EN line gets no device.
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

        // For a signed-in user, goUser signs out. The device leaves both lines, the products and
        // user are cleared, and the button returns to conectar.
        home.goUser();
        TestSetup.Settle(() => !home.spinnerPanelState.activeSelf);
        Assert.DoesNotContain(device, server.Devices(first));
        Assert.DoesNotContain(device, server.Devices(second));
        Assert.Empty(db.getProducts());
        Assert.Null(db.getCurrentUser());
        Assert.Equal(Utilities.getLocalizedMessage("conectar"), home.userTxt.text);
    }

    [Fact]
    public void AnOrderLineOnFourOtherDevicesIsTooManyActivations()
    {
        // The line already lists four devices, a to d, and not this one. Sign-in reports too many
        // activations naming the book, withdraws the purchase saved beforehand, and adds no fifth
        // device.
        int line = server.AddOrderLine(customer, isbns[0], "Libro 1", expiry, "a", "b", "c", "d");
        db.saveLibroComprado(isbns[0], expiry.ToString(), line.ToString());

        SignIn("ana@example.org", "secret");
        Assert.Contains("activaciones", home.textPanelState.text);
        Assert.Contains("Libro 1", home.textPanelState.text);
        Assert.False(db.isPurchased(isbns[0]));
        Assert.Equal(4, server.Devices(line).Length);
    }

    [Fact]
    public void SignInDeletesADownloadedBookOnlyWhenTheCatalogHasANewerVersion()
    {
        // Books 1 to 3 are recorded at versions 1, 2 and 2, and the catalog gives 2 for books 1
        // and 2. Only book 1 is below its catalog version, so only its folder is deleted.
        for (int book = 1; book <= 3; book++)
        {
            Directory.CreateDirectory(data + "/" + book + "_VAL");
            db.cuadernoDescargado(book + "_VAL", book == 1 ? 1 : 2);
        }
        File.WriteAllText(root + "/store/catalog.example/Andantino/VAL/Book1.json", "2");
        File.WriteAllText(root + "/store/catalog.example/Andantino/VAL/Book2.json", "2");

        SignIn("ana@example.org", "secret");
        Assert.False(Directory.Exists(data + "/1_VAL"));
        Assert.True(Directory.Exists(data + "/2_VAL"));
        Assert.True(Directory.Exists(data + "/3_VAL")); // no catalog entry: kept
    }
}
