/*
 * Covers the two faders on the fade screen and the home screen's first run on an empty data
 * folder. After a scene load, each fader goes from opaque to clear in about half a second.
 * goToScene fades back to opaque over about the same time and loads its scene only at the end. The
 * timed runs check alpha midway and the moment of the load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class HostTests
{
    static GameObject FadeScreen()
    {
        TestSetup.FreshDataFolder();
        return Scenes.Fade();
    }

    [Fact]
    public void FadeScriptFadesOutAfterALoadAndChangesSceneAfterTheFadeIn()
    {
        FadeScript fade = FadeScreen().GetComponentInChildren<FadeScript>();
        EngineHost.Step();
        Assert.Equal(1, fade.fadeSprite.color.a);
        // The fader anchors itself to the main camera.
        Assert.Same(Camera.main, fade.GetComponent<tk2dCameraAnchor>().AnchorCamera);

        SceneManager.LoadScene("Next");
        EngineHost.Run(0.25f);
        // A quarter second in, alpha is near 0.5. At 0.55 s it is fully clear and the collider
        // that blocks input is disabled.
        Assert.InRange(fade.fadeSprite.color.a, 0.4f, 0.6f);
        EngineHost.Run(0.3f);
        Assert.Equal(0, fade.fadeSprite.color.a);
        Assert.False(fade.GetComponent<BoxCollider>().enabled);

        // Two goToScene calls in a row load only the first: at 0.4 s alpha is near 0.8 with
        // nothing new loaded, and at 0.6 s only Menu has been added.
        fade.StartCoroutine(fade.goToScene("Menu"));
        fade.StartCoroutine(fade.goToScene("Other"));
        EngineHost.Run(0.4f);
        Assert.InRange(fade.fadeSprite.color.a, 0.7f, 0.9f);
        Assert.Equal(new[] { "Next" }, EngineHost.LoadedScenes);
        EngineHost.Run(0.2f);
        Assert.Equal(new[] { "Next", "Menu" }, EngineHost.LoadedScenes);
    }

    [Fact]
    public void PanelFadeFadesOutAfterALoadAndChangesSceneAfterTheFadeIn()
    {
        PanelFade panel = FadeScreen().GetComponentInChildren<PanelFade>();
        EngineHost.Step();
        Assert.Equal(1, panel.fadeImage.color.a);

        SceneManager.LoadScene("Next");
        EngineHost.Run(0.25f);
        Assert.InRange(panel.fadeImage.color.a, 0.4f, 0.6f);
        EngineHost.Run(0.3f);
        // PanelFade deactivates its image when fully clear and reactivates it as soon as goToScene
        // starts.
        Assert.False(panel.fadeImage.gameObject.activeSelf);

        panel.StartCoroutine(panel.goToScene("Menu"));
        Assert.True(panel.fadeImage.gameObject.activeSelf);
        EngineHost.Run(0.4f);
        Assert.InRange(panel.fadeImage.color.a, 0.7f, 0.9f);
        Assert.Equal(new[] { "Next" }, EngineHost.LoadedScenes);
        EngineHost.Run(0.2f);
        Assert.Equal(new[] { "Next", "Menu" }, EngineHost.LoadedScenes);
    }

    [Fact]
    public void HomeOnANewDataFolderStartsWithoutErrorAndAsksForTheVersionsScene()
    {
        TestSetup.FreshDataFolder();
        List<string> errors = new List<string>();
        Application.LogCallback onLog = (text, stack, type) =>
        {
            // Update's demo badges need an edition's book codes; only Start is under test here.
            if (type != LogType.Log && type != LogType.Warning && !stack.Contains("AgeSelectorScript.Update"))
                errors.Add(text);
        };
        Application.logMessageReceived += onLog;
        // The handler is removed in finally so a failing run cannot leave it on the static log
        // event for later tests.
        try
        {
            Scenes.Home();
            EngineHost.Run(1);
        }
        finally { Application.logMessageReceived -= onLog; }
        Assert.Empty(errors);
        // With no edition stored, home sends the user to the versions scene and leaves the stored
        // edition undefined.
        Assert.Equal(new[] { "VersionesScene" }, EngineHost.LoadedScenes);
        Assert.Equal("undefined", new DBManager().getLanguaje());
    }
}
