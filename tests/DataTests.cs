/*
 * Exercises the local database, the per-edition book codes, asset-bundle loading and the zip
 * helpers. Each database test gets its database from NewDatabase, which wipes the data folder
 * before asking Program for a database of an edition. As a result, every check sees only the rows
 * that test wrote or that seeding produced. The score and book-code tests also set the
 * GameState.Instance fields they read before calling into the code under test.
 */
using System;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using Xunit;

public class DataTests
{
    /// <summary>
    /// The data folder is cleared before the database is made, so rows left by an earlier test
    /// cannot show up here. The edition defaults to VAL.
    /// </summary>
    static DBManager NewDatabase(string edition = "VAL")
    {
        TestSetup.FreshDataFolder();
        return Program.NewDatabase(edition);
    }

    [Fact]
    public void PlayersAreSeededOnceAndKeptByTheirIdentifier()
    {
        DBManager db = NewDatabase();
        // Seeding is an enumerator. Stepping it with MoveNext until it ends runs it fully without
        // a frame loop. A second run must not add players: the count stays at six, and the active
        // user is still Player 1.
        var again = db.CreateDatabase();
        while (again.MoveNext()) { }
        Assert.Equal(6, new System.Collections.Generic.List<ActiveUser>(db.GetUsersFromBD()).Count);
        Assert.Equal("Player 1", db.GetActiveUserFromBD().name);

        // The arguments are the name, the identifier, then the value stored as cara, as the
        // asserts show: player 2 becomes Ana with cara 3.
        db.updateUser("Ana", 2, 3);
        Assert.Equal("Ana", db.getUsuarioInfoById(2).name);
        Assert.Equal(3, db.getUsuarioInfoById(2).cara);
        // After deletion, the lookup by identifier returns null instead of a stale row.
        db.deleteUser(2);
        Assert.Null(db.getUsuarioInfoById(2));

        // The second argument becomes the active identifier (4), and the same value is mirrored
        // into GameState.Instance.ActiveUserID.
        db.saveActiveUser("Ana", 4, 2);
        Assert.Equal(4, db.GetActiveUserFromBD().identifier);
        Assert.Equal(4, GameState.Instance.ActiveUserID);
    }

    [Fact]
    public void EditionIsUndefinedUntilStored()
    {
        DBManager db = NewDatabase("EN");
        // The edition handed to Program.NewDatabase is not stored yet, so getLanguaje answers the
        // literal undefined.
        Assert.Equal("undefined", db.getLanguaje());
        // A repeated call must be harmless. A fresh DBManager then reads EN back, so the value
        // outlives the instance that wrote it.
        db.updateLanguaje();
        db.updateLanguaje();
        Assert.Equal("EN", new DBManager().getLanguaje());
    }

    [Fact]
    public void PurchaseCountsOnlyBeforeItsExpiry()
    {
        DBManager db = NewDatabase();
        // Expiry is kept as Unix seconds in a string. Now + 3600 lies an hour ahead and counts as
        // purchased, now − 3600 does not, and a code never saved is never purchased.
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        db.saveLibroComprado("111", (now + 3600).ToString(), "7");
        db.saveLibroComprado("222", (now - 3600).ToString(), "8");
        Assert.True(db.isPurchased("111"));
        Assert.False(db.isPurchased("222"));
        Assert.False(db.isPurchased("333"));

        // Saving the same code again replaces its expiry instead of adding a row. Code 111 moves
        // one second into the past and stops counting, while the product count stays at 2.
        db.saveLibroComprado("111", (now - 1).ToString(), "7");
        Assert.False(db.isPurchased("111"));
        Assert.Equal(2, db.getProducts().Count);
        db.deleteProduct("222");
        Assert.Single(db.getProducts());
        db.deleteAllProducts();
        Assert.Empty(db.getProducts());
    }

    [Fact]
    public void SignedInUserIsSavedAndRemoved()
    {
        DBManager db = NewDatabase();
        Assert.Null(db.getCurrentUser());
        db.saveUser(new CurrentUser { name = "ana", email = "ana@mail", pass = "pw", version = "VAL" });
        Assert.Equal("ana@mail", db.getCurrentUser().email);
        db.quitUser();
        Assert.Null(db.getCurrentUser());
    }

    [Fact]
    public void DownloadedBookNeedsUpdateOnlyBelowTheCatalogVersion()
    {
        DBManager db = NewDatabase();
        Assert.False(db.isDownloadedCuaderno("1_VAL"));
        Directory.CreateDirectory(Application.persistentDataPath + "/1_VAL");
        Assert.True(db.isDownloadedCuaderno("1_VAL"));

        Assert.False(db.shouldUpdateCuaderno("1_VAL", 5));
        db.cuadernoDescargado("1_VAL", 2);
        db.cuadernoDescargado("1_VAL", 3);
        Assert.True(db.shouldUpdateCuaderno("1_VAL", 4));
        Assert.False(db.shouldUpdateCuaderno("1_VAL", 3));
    }

    [Fact]
    public void ScoreKeepsTheBest()
    {
        DBManager db = NewDatabase();
        GameState.Instance.ActiveUserID = 1;
        GameState.Instance.ActiveUserAge = 2;
        GameState.Instance.ActiveUserLesson = 3;
        // A sheet with no saved record still yields a RecordScore, with zero stars.
        RecordScore rec = db.getScore("2_VAL", "ficha1");
        Assert.Equal(0, rec.Stars);

        rec.Stars = 2;
        // SaveRecordScore returns whether it stored the value. Two stars over nothing is stored.
        // One star is refused, and the stored 2 survives. Three stars replaces it.
        Assert.True(db.SaveRecordScore(rec));
        rec.Stars = 1;
        Assert.False(db.SaveRecordScore(rec));
        Assert.Equal(2, db.getScore("2_VAL", "ficha1").Stars);
        rec.Stars = 3;
        Assert.True(db.SaveRecordScore(rec));
        Assert.Equal(3, db.getScore("2_VAL", "ficha1").Stars);

        // After deleteREcordsUser, the same sheet reads as zero stars again.
        db.deleteREcordsUser();
        Assert.Equal(0, db.getScore("2_VAL", "ficha1").Stars);
    }

    [Theory]
    [InlineData("EN", "9788491421849")]
    [InlineData("VAL_ES", "9788491421788")]
    [InlineData("VAL", "9788490268643")]
    [InlineData("ES_ES", null)]
    public void BookCodesFollowTheEdition(string edition, string first)
    {
        // The codes depend on GameState.Instance.ActiveUserLanguaje. Each listed edition gives six
        // codes. ES_ES gives null, hence the null-conditional index and the guarded length check.
        GameState.Instance.ActiveUserLanguaje = edition;
        string[] isbns = IdentificadoresAppScript.getIsbns();
        Assert.Equal(first, isbns?[0]);
        if (isbns != null) Assert.Equal(6, isbns.Length);
    }

    [Fact]
    public void AssetBundleIsHandedOnOrNull()
    {
        // GetTempFileName creates an empty file, and loadAssetBundle still hands a bundle for it.
        // For a path that does not exist the callback still runs, with null, so the caller hears
        // back either way.
        string file = Path.GetTempFileName();
        AssetBundle got = null;
        Assert.True(AssetsManager.Instance != null);
        var load = AssetsManager.Instance.loadAssetBundle(file, b => got = b);
        while (load.MoveNext()) { }
        Assert.NotNull(got);

        bool handed = false;
        load = AssetsManager.Instance.loadAssetBundle(file + ".missing", b => { got = b; handed = true; });
        while (load.MoveNext()) { }
        Assert.True(handed);
        Assert.Null(got);
    }

    [Fact]
    public void FolderAndFileZipAndUnzip()
    {
        string dir = Path.Combine(Path.GetTempPath(), "zip-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir + "/in/sub");
        File.WriteAllText(dir + "/in/a.txt", "A");
        File.WriteAllText(dir + "/in/sub/b.txt", "B");

        // The whole in folder is packed with its sub folder kept in the entry names, so extracting
        // restores sub/b.txt next to a.txt.
        new Zipit().CreateSample(dir + "/folder.zip", null, dir + "/in");
        Zipit.ExtractZipFile(dir + "/folder.zip", null, dir + "/out");
        Assert.Equal("A", File.ReadAllText(dir + "/out/a.txt"));
        Assert.Equal("B", File.ReadAllText(dir + "/out/sub/b.txt"));

        // Zip and UnZip work on a single file, and the target folder is created before UnZip
        // writes into it.
        Zipit.Zip(dir + "/in/a.txt", dir + "/one.zip");
        Directory.CreateDirectory(dir + "/one");
        Zipit.UnZip(dir + "/one.zip", dir + "/one");
        Assert.Equal("A", File.ReadAllText(dir + "/one/a.txt"));
    }

    [Fact]
    public void EntryOutsideTheFolderIsSkippedOrRefused()
    {
        string dir = Path.Combine(Path.GetTempPath(), "zip-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir + "/out");
        // The archive is built by hand: the first entry's name climbs one level above the target
        // folder, and the second is an ordinary name.
        using (ZipArchive zip = ZipFile.Open(dir + "/evil.zip", ZipArchiveMode.Create))
        {
            using (var w = new StreamWriter(zip.CreateEntry("../evil.txt").Open())) w.Write("X");
            using (var w = new StreamWriter(zip.CreateEntry("good.txt").Open())) w.Write("G");
        }

        // ExtractZipFile skips the climbing entry but still writes good.txt. UnZip instead throws
        // IOException. Neither leaves a file beside out.
        Zipit.ExtractZipFile(dir + "/evil.zip", null, dir + "/out");
        Assert.True(File.Exists(dir + "/out/good.txt"));
        Assert.False(File.Exists(dir + "/evil.txt"));

        Assert.Throws<IOException>(() => Zipit.UnZip(dir + "/evil.zip", dir + "/out"));
        Assert.False(File.Exists(dir + "/evil.txt"));
    }
}
