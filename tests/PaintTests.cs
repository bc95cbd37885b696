/*
 * Tests the paint screen and the touch screen by feeding mouse and touch input one frame at a time
 * and reading pixels back. Open loads a 64x64 outline into a CPKPicture of the chosen colouring
 * type. At turns a texture pixel into the screen point that hits it, and Stroke presses at each
 * point for one frame and releases at the last. On the paint screen, fill, draw, colour choice,
 * clear and both erasers are checked. The touch tests cover the pattern pad, the stamped sprite
 * and the red texture made at start.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PaintTests
{
    // The paint screen with a 64x64 outline: one black vertical line at x = 32.
    static ControllerPaintMenu Open(CPKPicture.CPKColouringType type, out CPKPicture pic)
    {
        TestSetup.FreshDataFolder();
        ControllerPaintMenu menu = Scenes.Paint();
        pic = menu.Painter.GetComponent<CPKPicture>();
        // The type is assigned before the first Step, and the outline is loaded only after it.
        pic.type = type;
        EngineHost.Step();
        Texture2D outline = new Texture2D(64, 64);
        // Pixel i has x = i % 64, so only column 32 is opaque black and every other pixel is
        // transparent.
        outline.SetPixels32(Enumerable.Range(0, 64 * 64).Select(i => i % 64 == 32 ? new Color32(0, 0, 0, 255) : new Color32(0, 0, 0, 0)).ToArray());
        outline.Apply();
        pic.LoadPicture(outline);
        EngineHost.Step();
        return menu;
    }

    // Screen point of a texture pixel of the picture, through the orthographic main camera.
    static Vector2 At(CPKPicture pic, int px, int py)
    {
        Camera cam = Camera.main;
        Vector3 s = pic.transform.localScale, p = pic.transform.position, c = cam.transform.position;
        // Screen pixels per world unit: an orthographic camera spans 2 × orthographicSize units
        // over the screen height.
        float unit = Screen.height / (2 * cam.orthographicSize);
        // The picture is centred on its position and spans its scale. Adding 0.5 aims at the
        // pixel's centre, so px 5 of 64 lands 5.5/64 of the width from the left edge.
        float wx = p.x - s.x / 2 + (px + 0.5f) / pic.picture.width * s.x;
        float wy = p.y - s.y / 2 + (py + 0.5f) / pic.picture.height * s.y;
        // The world offset from the camera is scaled to pixels and moved to the screen centre.
        return new Vector2((wx - c.x) * unit + Screen.width / 2f, (wy - c.y) * unit + Screen.height / 2f);
    }

    static void Stroke(params Vector2[] points)
    {
        // Each point is held down for one frame. Releasing at the last point takes one more frame,
        // which ends the stroke.
        foreach (Vector2 point in points) { Input.SetMouse(point, true); EngineHost.Step(); }
        Input.SetMouse(points[points.Length - 1], false);
        EngineHost.Step();
    }

    /// <summary>
    /// Counts pixels that match the colour exactly.
    /// </summary>
    static int Count(CPKPicture pic, Color color) => pic.texture.GetPixels().Count(c => c == color);

    [Fact]
    public void FillFloodsTheRegionUpToTheOutlineAndTheNextFillWaitsForTheFade()
    {
        Open(CPKPicture.CPKColouringType.FILL, out CPKPicture pic);
        pic.brushColor = Color.red;
        Stroke(At(pic, 5, 5));
        // The red fill from (5,5) spreads over the left side up to column 31. It stops at the
        // black line in column 32, and the right side keeps the white background.
        Assert.Equal(Color.red, pic.texture.GetPixel(0, 63));
        Assert.Equal(Color.red, pic.texture.GetPixel(31, 10));
        Assert.Equal(Color.black, pic.texture.GetPixel(32, 10));
        Assert.Equal(Color.white, pic.texture.GetPixel(33, 10));

        pic.brushColor = Color.blue;
        // A fill right after the previous one is dropped, not queued: a second later (50,5) is
        // still white. Once that second has passed, the same fill turns the right side blue and
        // the left stays red.
        Stroke(At(pic, 50, 5));
        EngineHost.Run(1);
        Assert.Equal(Color.white, pic.texture.GetPixel(50, 5));

        Stroke(At(pic, 50, 5));
        EngineHost.Run(1);
        Assert.Equal(Color.blue, pic.texture.GetPixel(63, 63));
        Assert.Equal(Color.red, pic.texture.GetPixel(5, 5));
    }

    [Fact]
    public void StrokePaintsTheLineAndTheBackgroundColourErasesIt()
    {
        Open(CPKPicture.CPKColouringType.DRAW, out CPKPicture pic);
        pic.brushColor = Color.red;
        // A stroke from x 4 to x 20 along row 10 paints the pixel between the points, (12,10),
        // while row 20 stays white.
        pic.brushSize = 4;
        Stroke(At(pic, 4, 10), At(pic, 20, 10));
        Assert.Equal(Color.red, pic.texture.GetPixel(12, 10));
        Assert.Equal(Color.white, pic.texture.GetPixel(12, 20));

        // Drawing in the background colour turns the stroked pixels white again.
        pic.brushColor = pic.backgroundColor;
        Stroke(At(pic, 4, 10), At(pic, 20, 10));
        Assert.Equal(Color.white, pic.texture.GetPixel(12, 10));

        // The border is optional.
        UnityEngine.Object.Destroy(pic.transform.Find("Border").gameObject);
        // With the Border child destroyed, a single-point stroke still paints.
        pic.brushColor = Color.red;
        Stroke(At(pic, 12, 20));
        Assert.Equal(Color.red, pic.texture.GetPixel(12, 20));
    }

    [Fact]
    public void PickedColourReachesTheMarkerBadgeAndTheNextStrokeAndClearWipesIt()
    {
        ControllerPaintMenu menu = Open(CPKPicture.CPKColouringType.DRAW, out CPKPicture pic);
        menu.showMenu();
        EngineHost.Step();
        // Before a colour is picked from the shown menu, a stroke leaves the pixel white.
        Stroke(At(pic, 40, 40));
        Assert.Equal(Color.white, pic.texture.GetPixel(40, 40));

        // Picking rotu_azul tints the active marker sprite blue, and the next stroke paints blue.
        menu.go_RotuMenu.transform.Find("rotu_azul").GetComponent<PaintToolDetail>().selectColor();
        EngineHost.Step();
        Assert.Equal(Color.blue, menu.go_ActiveTool.transform.Find("ActiveRotu").GetComponent<tk2dSprite>().color);
        Stroke(At(pic, 10, 10));
        Assert.Equal(Color.blue, pic.texture.GetPixel(10, 10));

        // Clear leaves no blue pixel.
        menu.Click_Clear();
        EngineHost.Step();
        Assert.Equal(0, Count(pic, Color.blue));
    }

    [Fact]
    public void TheBigEraserErasesMoreThanTheSmallOne()
    {
        ControllerPaintMenu menu = Open(CPKPicture.CPKColouringType.DRAW, out CPKPicture pic);
        int[] erased = new int[2];
        for (int i = 0; i < 2; i++)
        {
            pic.brushColor = Color.red;
            // A large red stroke is painted before each eraser, so both erasers work from the same
            // red area. The white count after the eraser stroke at the same point is what gets
            // compared.
            pic.brushSize = 250;
            Stroke(At(pic, 16, 32));
            if (i == 0) menu.Click_SmallEraser(); else menu.Click_BigEraser();
            EngineHost.Step();
            Stroke(At(pic, 16, 32));
            erased[i] = Count(pic, Color.white);
        }
        Assert.True(erased[0] > 0);
        Assert.True(erased[1] > erased[0]);
    }

    /// <summary>
    /// Builds the touch screen and runs one frame.
    /// </summary>
    static GameObject Touch()
    {
        TestSetup.FreshDataFolder();
        GameObject root = Scenes.Touch();
        EngineHost.Step();
        return root;
    }

    [Fact]
    public void TouchPaintsThePatternThenTheTouchedPixelAndSlides()
    {
        PaintTouchControl touch = Touch().transform.Find("TouchPad").GetComponent<PaintTouchControl>();
        Texture2D pattern = touch.GetComponent<Renderer>().material.mainTexture as Texture2D;
        // The pad starts with a pattern: (3,1) is white and (1,3) is red.
        Assert.Equal(Color.white, pattern.GetPixel(3, 1));
        Assert.Equal(Color.red, pattern.GetPixel(1, 3));

        Input.SetTouches(new Touch { position = new Vector2(7, 5), phase = TouchPhase.Began });
        EngineHost.Step();
        // A move of a tenth of the screen width gives slideMagnitudeX 0.1, so the slide is
        // measured as a fraction of the width. The touched pixel (7,5) turns red.
        Input.SetTouches(new Touch { position = new Vector2(7 + Screen.width / 10f, 5), phase = TouchPhase.Moved });
        EngineHost.Step();
        Assert.Equal(Color.red, pattern.GetPixel(7, 5));
        Assert.Equal(0.1f, touch.slideMagnitudeX, 3);
    }

    [Fact]
    public void HeldButtonStampsTheDiscOnTheSprite()
    {
        SpriteRenderer sprite = Touch().transform.Find("PaintSprite").GetComponent<SpriteRenderer>();
        Assert.NotEqual(Color.blue, sprite.sprite.texture.GetPixel(100, 100));

        // The sprite's pixels are screen pixels, centred on the screen: (500, 400) is pixel (116, 144).
        Input.SetMouse(new Vector2(500, 400), true);
        EngineHost.Step();
        Texture2D tex = sprite.sprite.texture;
        // Pixel (116,163) lies 19 above the press point and is blue, while (116,165) lies 21 above
        // and is not. The disc therefore reaches at least 19 but under 21 pixels up.
        Assert.Equal(Color.blue, tex.GetPixel(116, 163));
        Assert.NotEqual(Color.blue, tex.GetPixel(116, 165));
        Assert.NotEqual(Color.blue, tex.GetPixel(100, 100));
        Assert.Equal("paint_sprite", sprite.sprite.name);

        // Releasing the button keeps painting on the same texture object instead of replacing it.
        Input.SetMouse(new Vector2(500, 400), false);
        EngineHost.Step();
        Assert.Same(tex, sprite.sprite.texture);
    }

    [Fact]
    public void InitPaintMakesARedTexture()
    {
        Touch();
        // Exactly one mesh-renderer texture is 128 wide, and its corner (127,0) is red.
        Texture2D tex = EngineHost.Objects.Select(o => o.GetComponent<MeshRenderer>()).Where(r => r != null)
            .Select(r => r.sharedMaterial.mainTexture as Texture2D).Single(t => t != null && t.width == 128);
        Assert.Equal(Color.red, tex.GetPixel(127, 0));
    }
}
