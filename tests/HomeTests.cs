/*
 * Checks the home screen of the VAL edition: the brand, the demo badge per level, opening a level,
 * the versions and quit buttons, the hidden wipe of the data folder, and the staff screen's title
 * and back button. xUnit builds a new instance for each test, so the field initializers give every
 * test a fresh data folder with the edition stored. Open builds the home scene and runs one frame
 * before any check.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The home screen's own buttons, and the staff screen, with an edition stored.
public class HomeTests
{
    readonly string data = TestSetup.FreshDataFolder();
    readonly DBManager db = Program.StoreEdition("VAL");
    /// <summary>
    /// An expiry an hour ahead, as a Unix-seconds string, for purchases that must count as current.
    /// </summary>
    readonly string future = (DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600).ToString();

    AgeSelectorScript Open()
    {
        AgeSelectorScript home = Scenes.Home();
        EngineHost.Step();
        return home;
    }

    [Fact]
    public void HomeShowsTheEditionAndTheDemoBadgeOfEveryLevelNotPurchased()
    {
        // Buying the code at index 2 hides only the third demo badge. The other five levels keep
        // theirs.
        db.saveLibroComprado(IdentificadoresAppScript.getIsbns()[2], future, "1");
        AgeSelectorScript home = Open();
        Assert.Equal("Andantino", home.marcaTexto.text);
        Assert.Same(home.zalmetoImg, home.marca.texture);
        Assert.Same(home.andantinoVal[5], home.imagenesBotones[5].texture);
        Assert.Equal(Utilities.getLocalizedMessage("Titulo_Escoje_Idioma"), home.eligeVer.text);
        Assert.Equal(Utilities.getLocalizedMessage("conectar"), home.userTxt.text);
        Assert.True(GameState.Instance.HasInternet);
        Assert.Equal(new[] { true, true, false, true, true, true }, home.btnsDemo.ConvertAll(b => b.activeSelf));
    }

    [Fact]
    public void LevelOpensTheViewerOnlyWhenDownloadedAndPurchased()
    {
        AgeSelectorScript home = Open();
        // Level 2 is downloaded but not purchased, so the download panel opens and no scene loads.
        Directory.CreateDirectory(data + "/2_VAL");
        home.goNivel(2);
        Assert.True(home.downloadPanel.activeSelf);
        Assert.Empty(EngineHost.LoadedScenes);

        home.downloadPanel.SetActive(false);
        // Once the code at index 1 is bought, the same call loads the viewer and sets age 2 and
        // unit 0.
        db.saveLibroComprado(IdentificadoresAppScript.getIsbns()[1], future, "1");
        home.goNivel(2);
        Assert.False(home.downloadPanel.activeSelf);
        Assert.Equal(new[] { "PrinvipalViewerScene" }, EngineHost.LoadedScenes);
        Assert.Equal(2, GameState.Instance.ActiveUserAge);
        Assert.Equal(0, GameState.Instance.ActiveUserUnit);
    }

    [Fact]
    public void VersionsQuitAndSixTapsOnDeleteWipeTheDataFolder()
    {
        AgeSelectorScript home = Open();
        home.goVersiones();
        Assert.Equal(new[] { "VersionesScene" }, EngineHost.LoadedScenes);
        home.salir();
        Assert.True(EngineHost.QuitRequested);

        // The flag set by salir is cleared so the later check proves that the wipe itself asks to
        // quit.
        EngineHost.QuitRequested = false;
        // Five taps leave the database in place. The sixth deletes the whole data folder and
        // requests quit.
        for (int i = 0; i < 5; i++) home.delete();
        Assert.True(File.Exists(data + "/tempDatabase.db"));
        home.delete();
        Assert.False(Directory.Exists(data));
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void StaffTitleIsInCapitalsAndBackGoesToTheViewer()
    {
        // With the EN edition the staff title is shown upper-cased, and back loads the viewer
        // scene.
        GameState.Instance.ActiveUserLanguaje = "EN";
        PentagramaScript staff = Scenes.Staff();
        EngineHost.Step();
        Assert.Equal("STAFF", staff.titulo.text);
        staff.atras();
        Assert.Equal(new[] { "PrinvipalViewerScene" }, EngineHost.LoadedScenes);
    }
}
