/*
 * Drives three activity screens end to end against real files. Each test puts a title, a
 * background and ordered maps of pictures and tracks into GameState, writes small valid PNGs and
 * silent MP3s into the data folder, opens a screen through Scenes, then advances the simulated
 * engine with Step, Run or Settle and checks what is shown. The pictures have different widths (4,
 * 2, 3), so a texture's width tells which file is on screen. Mp3 returns the frame-rounded length,
 * so the timing checks use the exact clip duration. Dispose resets the engine host and deletes the
 * folder after each test.
 */
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

public class ActivitiesTests : IDisposable
{
    /// <summary>
    /// The temporary data folder from TestSetup; it stays null until Setup runs, so Dispose then
    /// deletes nothing.
    /// </summary>
    string dir;
    /// <summary>
    /// &lt;dir&gt;/3_ES, matching the age 3 and language ES that Setup sets; Png and Mp3 write
    /// here.
    /// </summary>
    string folder;

    // A fresh data folder with the activity's data; files go under <data>/<age>_<language>/.
    void Setup(string fondos, string pistas)
    {
        dir = TestSetup.FreshDataFolder();
        GameState.Instance.ActiveUserAge = 3;
        GameState.Instance.ActiveUserLanguaje = "ES";
        folder = Path.Combine(dir, "3_ES");
        Directory.CreateDirectory(folder);
        // The background that GameData names under "fondo"; each test writes its own pictures
        // under the names listed in fondos.
        Png("fondo.png", 8, 8);
        // fondos and pistas keep the order of their list strings, which fixes the tab order that
        // the tests index into.
        GameState.Instance.GameData = new Hashtable { { "titulo", "Title" }, { "subTitulo", "Sub" }, { "fondo", "fondo.png" },
            { "fondos", Pairs(fondos) }, { "pistas", Pairs(pistas) } };
    }

    public void Dispose()
    {
        // xUnit calls this after each test, so engine state and files never carry over into the
        // next one.
        EngineHost.Reset();
        if (dir != null)
            Directory.Delete(dir, true);
    }

    // "k=v,k=v" in that order.
    static OrderedDictionary Pairs(string list)
    {
        OrderedDictionary d = new OrderedDictionary();
        // An empty list gives an empty map; each entry needs an '=', and a repeated key makes Add
        // throw.
        foreach (string pair in list.Split(',', StringSplitOptions.RemoveEmptyEntries))
            d.Add(pair.Split('=')[0], pair.Split('=')[1]);
        return d;
    }

    // A black RGB picture of w x h.
    void Png(string name, int w, int h)
    {
        // Image data is h rows, each a filter byte 0 followed by w zero RGB triples; for 4 x 2
        // that is (4*3+1)*2 = 26 zero bytes.
        MemoryStream z = new MemoryStream();
        using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Fastest, true))
            zs.Write(new byte[(w * 3 + 1) * h]);
        byte[] ihdr = new byte[13];
        BinaryPrimitives.WriteInt32BigEndian(ihdr, w);
        BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(4), h);
        // Bit depth 8 and colour type 2 (truecolour RGB); the last three bytes stay 0, meaning
        // standard compression and filtering and no interlacing.
        ihdr[8] = 8;
        ihdr[9] = 2;
        using FileStream f = File.Create(Path.Combine(folder, name));
        // The PNG file signature, followed by the IHDR, IDAT and IEND chunks.
        f.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        Chunk(f, "IHDR", ihdr);
        Chunk(f, "IDAT", z.ToArray());
        Chunk(f, "IEND", new byte[0]);
    }

    static void Chunk(Stream s, string type, byte[] data)
    {
        // Each chunk is a big-endian length of the data alone, then the type and data, then a CRC
        // computed over the type and data.
        byte[] td = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        byte[] word = new byte[4];
        BinaryPrimitives.WriteInt32BigEndian(word, data.Length);
        s.Write(word);
        s.Write(td);
        // Bitwise CRC-32 with the reflected polynomial, starting from all ones and complemented at
        // the end, as PNG requires.
        uint c = 0xFFFFFFFF;
        foreach (byte b in td)
        {
            c ^= b;
            for (int k = 0; k < 8; k++)
                c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
        }
        BinaryPrimitives.WriteUInt32BigEndian(word, ~c);
        s.Write(word);
    }

    // Silent MPEG-1 Layer III frames (128 kbit/s, 44.1 kHz, 417 bytes, 1152 samples each); returns the length.
    float Mp3(string name, float seconds)
    {
        // Only whole frames are written: 8 seconds gives 352800 / 1152 = 306.25, so 306 frames.
        int n = (int)(seconds * 44100 / 1152);
        byte[] b = new byte[417 * n];
        for (int i = 0; i < n; i++)
        {
            b[i * 417] = 0xFF;
            b[i * 417 + 1] = 0xFB;
            b[i * 417 + 2] = 0x90;
        }
        File.WriteAllBytes(Path.Combine(folder, name), b);
        // The true length of the frames written, slightly under the request: 306 * 1152 / 44100 ≈
        // 7.993 s for 8.
        return n * 1152 / 44100f;
    }

    static List<T> Tabs<T>() where T : Component
    {
        // Keeps the order of EngineHost.Objects, which the tests rely on when they index tabs or
        // compare titles in order.
        return EngineHost.Objects.Where(o => o.name.EndsWith("(Clone)") && o.GetComponent<T>() != null).Select(o => o.GetComponent<T>()).ToList();
    }

    [Fact]
    public void GalleryGoesNextNextPreviousWithCounterAndArrows()
    {
        // Keys 0, 1 and 2 set the gallery's order, and the widths 4, 2 and 3 identify each page.
        Setup("0=a.png,1=b.png,2=c.png", "");
        Png("a.png", 4, 2);
        Png("b.png", 2, 4);
        Png("c.png", 3, 3);
        ImagenesActivityScript gallery = Scenes.Gallery();
        EngineHost.Step();

        Assert.Equal("Title", gallery.tituloCancion.text);
        Assert.Equal("Sub", gallery.subTitulo.text);
        // 1682 x 841 keeps the 2:1 aspect of a.png, the first picture.
        Assert.Equal(new Vector2(1682, 841), gallery.fondoImagen.GetComponent<RectTransform>().sizeDelta);
        (string, int, bool, bool) Shown() => (gallery.indicador.text, gallery.fondoImagen.texture.width, gallery.botonePre.activeSelf, gallery.botonNext.activeSelf);
        Assert.Equal(("1 de 3", 4, false, true), Shown());
        gallery.goNext();
        Assert.Equal(("2 de 3", 2, true, true), Shown());
        gallery.goNext();
        Assert.Equal(("3 de 3", 3, true, false), Shown());
        gallery.goPrev();
        Assert.Equal(("2 de 3", 2, true, true), Shown());
    }

    [Fact]
    public void PicturesWithMusicFollowThePlaybackAndRewindAtTheEnd()
    {
        // Picture keys 0 and 5 are the texture names expected before and after 6 seconds of
        // playback; the first track, Uno, is the one loaded.
        Setup("0=a.png,5=b.png", "Uno=uno.mp3,Dos=dos.mp3");
        Png("a.png", 4, 2);
        Png("b.png", 2, 4);
        float length = Mp3("uno.mp3", 8);
        Mp3("dos.mp3", 3);
        ImagenPentagramaScript screen = Scenes.PicturesMusic();
        TestSetup.Settle(() => screen.audioTool.activeSelf);

        List<PestanyaImagenPentagramaScript> tabs = Tabs<PestanyaImagenPentagramaScript>();
        Assert.Equal(new[] { "Uno", "Dos" }, tabs.Select(t => t.tituloPestanya.text));
        Assert.Equal(length, screen.audio.clip.length, 0.01);
        Assert.Equal("0", screen.fondoImagen.texture.name);

        screen.tooglePlay();
        Assert.Same(screen.btnPause, screen.batonPlay.sprite);
        // Six simulated seconds pass key 5, so b.png (width 2) is shown and the slider sits at 6 /
        // 7.993 ≈ 0.75.
        EngineHost.Run(6);
        Assert.True(screen.audio.isPlaying);
        Assert.Equal("5", screen.fondoImagen.texture.name);
        Assert.Equal(2, screen.fondoImagen.texture.width);
        Assert.Equal(6 / length, screen.slider.value, 0.02);

        // This brings the total to length + 1 seconds, past the end of the 7.993 s track, so
        // playback has stopped and the screen is back at its start.
        EngineHost.Run(length - 5);
        Assert.False(screen.audio.isPlaying);
        Assert.Equal(0f, screen.audio.time);
        Assert.Equal(0f, screen.slider.value);
        Assert.Same(screen.btnPlay, screen.batonPlay.sprite);
        Assert.Equal("0", screen.fondoImagen.texture.name);
    }

    [Fact]
    public void SongTabLoadsItsTrackAndPicturePlaysPausesAndSeeks()
    {
        // Here fondos is keyed by tab title, so each tab has its own picture: Uno a.png (4 x 2),
        // Dos b.png (2 x 4).
        Setup("Uno=a.png,Dos=b.png", "Uno=pista uno.mp3,Dos=dos.mp3");
        Png("a.png", 4, 2);
        Png("b.png", 2, 4);
        float uno = Mp3("pista uno.mp3", 2);
        float dos = Mp3("dos.mp3", 4);
        VideoPentagramaScript song = Scenes.Song();
        song.StartCoroutine(song.loadData(GameState.Instance.GameData));
        TestSetup.Settle(() => song.audioTool.activeSelf);

        List<PestanyaVideoPentagramaScript> tabs = Tabs<PestanyaVideoPentagramaScript>();
        Assert.Equal(2, tabs.Count);
        Assert.Equal(uno, song.audio.clip.length, 0.01);
        Assert.Equal(4, song.placeholder.texture.width);
        Assert.Equal(new Vector2(1682, 841), song.placeholder.GetComponent<RectTransform>().sizeDelta);

        // Switching tabs hides the controls until the new clip has loaded.
        tabs[1].loadThisSong();
        Assert.False(song.audioTool.activeSelf);
        TestSetup.Settle(() => song.audioTool.activeSelf);
        Assert.Equal(dos, song.audio.clip.length, 0.01);
        Assert.Same(song.imgVideo.texture, song.placeholder.texture);
        Assert.Equal(2, song.imgVideo.texture.width);
        // 450 x 900 keeps b.png's 1:2 aspect, just as 1682 x 841 kept a.png's 2:1.
        Assert.Equal(new Vector2(450, 900), song.imgVideo.GetComponent<RectTransform>().sizeDelta);
        // The unselected tab is tinted grey at 119/255, and the selected one stays white.
        Assert.Equal(new Color(119f / 255f, 119f / 255f, 119f / 255f, 1), tabs[0].pestanyaImg.color);
        Assert.Equal(Color.white, tabs[1].pestanyaImg.color);

        song.tooglePlay();
        Assert.True(song.audio.isPlaying);
        Assert.Same(song.btnPause, song.batonPlay.sprite);
        Assert.True(song.imgVideo.gameObject.activeSelf);
        Assert.False(song.placeholder.gameObject.activeSelf);
        song.tooglePlay();
        Assert.False(song.audio.isPlaying);
        Assert.Same(song.btnPlay, song.batonPlay.sprite);

        // The slider seeks only while it is dragged.
        song.posicionSlider.value = 0.5f;
        song.time();
        Assert.Equal(0f, song.audio.time);
        song.downCursor();
        song.time();
        Assert.Equal(dos / 2, song.audio.time, 0.01);

        // Another tab stops the playing track; one that can't be read leaves the controls hidden.
        song.tooglePlay();
        // With its track gone, loading tab 0 has to fail and log the error that the Settle below
        // waits for.
        File.Delete(Path.Combine(folder, "pista uno.mp3"));
        List<string> logs = new List<string>();
        Application.LogCallback log = (text, stack, type) => logs.Add(text);
        // Logs are captured only around this load, and the handler is removed afterwards so that
        // it does not outlive the test.
        Application.logMessageReceived += log;
        tabs[0].loadThisSong();
        Assert.False(song.audio.isPlaying);
        // The message is matched by its prefix, spelled as the program writes it.
        TestSetup.Settle(() => logs.Any(l => l.StartsWith("Error: Can't laod movie!")));
        Application.logMessageReceived -= log;
        Assert.False(song.audioTool.activeSelf);
        Assert.Same(song.btnPlay, song.batonPlay.sprite);
    }
}
