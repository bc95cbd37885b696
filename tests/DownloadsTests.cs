/*
 * Drives the home screen's download panel for level 1 of the VAL edition against a local store
 * server. The server's folder holds zip packs in a bucket folder and a catalog giving Book1
 * version 3. The constructor starts the server, wipes the data folder, stores the edition, opens
 * home, runs one frame and presses level 1, so each test starts with the panel ready. Dispose
 * stops the server and clears the UNITY_WWW_BASE environment variable.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using UnityEngine;
using Xunit;

// The download panel of the home screen against the bucket/catalog stand-in.
public class DownloadsTests : IDisposable
{
    readonly string root = Path.Combine(Path.GetTempPath(), "downloads-" + Guid.NewGuid().ToString("N"));
    readonly string bucket;
    readonly string data;
    readonly StoreServer server;
    readonly panelDescargasScript panel;
    readonly ItemDescargableScript demo = new ItemDescargableScript { Cuaderno = "1_VAL_DEMO" };

    public DownloadsTests()
    {
        // Zips written under this folder are what the panel's downloads fetch.
        bucket = root + "/store/s3-eu-west-1.amazonaws.com/example-publisher/andantino/";
        Directory.CreateDirectory(bucket);
        Directory.CreateDirectory(root + "/store/catalog.example/Andantino/VAL");
        // Catalog version 3 for book 1 is what a finished download gets recorded at: the demo test
        // expects no update for 3 but one for 4.
        File.WriteAllText(root + "/store/catalog.example/Andantino/VAL/Book1.json", "3");
        server = Program.StartStore(root + "/store");
        data = TestSetup.FreshDataFolder();
        Program.StoreEdition("VAL");

        AgeSelectorScript home = Scenes.Home();
        EngineHost.Step();
        home.goNivel(1);
        panel = home.downloadPanel.GetComponent<panelDescargasScript>();
    }

    public void Dispose()
    {
        server.Stop();
        Environment.SetEnvironmentVariable("UNITY_WWW_BASE", null);
    }

    /// <summary>
    /// Writes a pack with one page, Unidad1/pagina1.txt, whose text the demo test reads back after
    /// unpacking.
    /// </summary>
    void Zip(string name)
    {
        using (ZipArchive zip = ZipFile.Open(bucket + name, ZipArchiveMode.Create))
        using (StreamWriter page = new StreamWriter(zip.CreateEntry("Unidad1/pagina1.txt").Open()))
            page.Write("do re mi");
    }

    // Half a second of frames, for anything on its way to arrive.
    static void Wait()
    {
        // Sleeping between frames, not just stepping, gives work on other threads real time.
        // Absence checks made after Wait depend on that.
        for (int i = 0; i < 50; i++)
        {
            EngineHost.Step();
            Thread.Sleep(10);
        }
    }

    [Fact]
    public void DemoIsDownloadedUnpackedAndRecordedThenShownAsReady()
    {
        Zip("1_VAL_DEMO.zip");
        Assert.Equal(Utilities.getLocalizedMessage("descargar_demo"), panel.demoBtn.text);
        panel.descargarDemo();
        // One frame after starting, the label already shows digits followed by a space and %, and
        // the download view is active.
        EngineHost.Step();
        Assert.Matches(@"^\d+ %$", panel.percentTxt.text);
        Assert.True(panel.descarga.activeSelf);

        // Settle polls until the button switches to the ver_demo message. For this edition that
        // text is Veure la demo.
        TestSetup.Settle(() => panel.demoBtn.text == Utilities.getLocalizedMessage("ver_demo"));
        Assert.Equal("Veure la demo", panel.demoBtn.text);
        Assert.Equal("do re mi", File.ReadAllText(data + "/1_VAL_DEMO/Unidad1/pagina1.txt"));
        // The zip is removed once unpacked, and the downloading panel is hidden.
        Assert.False(File.Exists(data + "/1_VAL_DEMO.zip"));
        Assert.False(panel.panelDescargando.activeSelf);
        DBManager db = new DBManager();
        Assert.False(db.shouldUpdateCuaderno("1_VAL_DEMO", 3));
        Assert.True(db.shouldUpdateCuaderno("1_VAL_DEMO", 4));
    }

    [Fact]
    public void MissingZipShowsTheDownloadError()
    {
        // No zip was written, so the request fails. The label reads Error, the no-internet panel
        // shows err_descarga, the pack stays tracked with progress −1, and no folder is created.
        panel.descargarDemo();
        TestSetup.Settle(() => panel.percentTxt.text == "Error");
        Assert.True(panel.panelNoIternet.activeSelf);
        Assert.Equal(Utilities.getLocalizedMessage("err_descarga"), panel.panelNoIternetTxt.text);
        Assert.Equal(-1, DownloadsManager.Instance.isDownloadingPack(demo).DownloadProgress);
        Assert.False(Directory.Exists(data + "/1_VAL_DEMO"));
    }

    [Fact]
    public void BookNotPurchasedOpensTheStoreAndDownloadsNothing()
    {
        Zip("1_VAL_TABLET.zip");
        // Nothing is purchased for level 1. Although its full zip exists, the panel opens one
        // store URL and tracks no download for 1_VAL.
        panel.descargar();
        Wait();
        Assert.Single(EngineHost.OpenedUrls);
        Assert.StartsWith("https://store.example/", EngineHost.OpenedUrls[0]);
        Assert.Null(DownloadsManager.Instance.isDownloadingPack(new ItemDescargableScript { Cuaderno = "1_VAL" }));
        Assert.False(Directory.Exists(data + "/1_VAL"));
    }

    [Fact]
    public void CloseDuringADownloadStopsIt()
    {
        Zip("1_VAL_DEMO.zip");
        panel.descargarDemo();
        Assert.NotNull(DownloadsManager.Instance.isDownloadingPack(demo));
        // close drops the tracked demo download at once and hides the panel. After Wait no folder
        // appears, so the transfer did not finish in the background.
        panel.close();
        Assert.Null(DownloadsManager.Instance.isDownloadingPack(demo));
        Assert.False(panel.gameObject.activeSelf);
        Wait();
        Assert.False(Directory.Exists(data + "/1_VAL_DEMO"));
    }
}
