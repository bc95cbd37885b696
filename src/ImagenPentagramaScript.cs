/*
 * Plays a song over a sequence of pictures that change with the playback time. Start launches
 * loadData, which fills the picture map from the game data's "fondos" entries, shows the first
 * picture, builds one tab per "pistas" track and loads the first track through loadSong. Update
 * moves the progress slider and swaps the picture when the audio time enters another interval of
 * picture keys. tooglePlay, revButton and the slider handlers onDown and onUp drive playback, and
 * tabs call back into loadSong and desselec to switch tracks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ImagenPentagramaScript : MonoBehaviour
{
    public Text tituloCancion;
    public Text subTitulo;
    public RawImage fondoImagen;
    public Image batonPlay;
    public GameObject audioTool;
    public GameObject pestanyaEfecto;
    public GameObject pestanyaPrefab;
    public GameObject pintarElement;
    public Sprite btnPause;
    public Sprite btnPlay;
    public AudioSource audio;
    public Slider slider;

    /// <summary>
    /// Tabs built by loadData, one per track, in the order the track keys are enumerated.
    /// </summary>
    private List<PestanyaImagenPentagramaScript> pestanyas;
    /// <summary>
    /// Picture key to file path. Update reads the keys as start times in seconds, so each picture
    /// shows from its key until the next key.
    /// </summary>
    private Dictionary<string, string> imagenes;
    private float tiempoMov = 0.5f;
    /// <summary>
    /// Key of the picture shown first, and shown again after each reset by revButton.
    /// </summary>
    private string preKey = "0";
    /// <summary>
    /// False while the user holds the slider, so Update doesn't move the slider under the pointer.
    /// </summary>
    private bool showProgress = true;

    // Use this for initialization
    void Start()
    {
        // The audio tool stays hidden until loadSong has a clip, and the tab panel starts
        // collapsed until it grows in at the end of loadData.
        audioTool.SetActive(false);
        pestanyaEfecto.transform.localScale = new Vector3(0, 0, 0);

        StartCoroutine(loadData(GameState.Instance.GameData));
    }

    public IEnumerator loadData(IDictionary gameData)
    {
        pestanyas = new List<PestanyaImagenPentagramaScript>();

        tituloCancion.text = (string)gameData["titulo"];
        subTitulo.text = (string)gameData["subTitulo"];

        imagenes = new Dictionary<string, string>();

        foreach (string key in ((IDictionary)gameData["fondos"]).Keys)
        {
            // Pictures live under persistentDataPath, in a folder named age_language for the
            // active user, followed by the file named in the game data.
            String url = Application.persistentDataPath + "/" + GameState.Instance.ActiveUserAge + "_" + GameState.Instance.ActiveUserLanguaje + "/" + ((IDictionary)gameData["fondos"])[key];

            imagenes.Add(key, url);
        }

        if (imagenes.Count > 0)
        {
            // An end key closes the last interval in Update. With keys "0", "12" and "999999", a
            // time of 20 falls between 12 and 999999, so picture "12" stays up to the end. The
            // loop only uses this key as an upper bound.
            imagenes.Add("999999", "urlfondos");
        }

        // Shows the first picture before any track loads. The texture name records which key is on
        // screen, and Update compares it to avoid reloading.
        if (File.Exists(imagenes[preKey]))
        {
            Texture2D txtFondo = null;

            byte[] getData = File.ReadAllBytes(imagenes[preKey]);
            // LoadImage resizes the 2x2 starting texture to the decoded image's size.
            txtFondo = new Texture2D(2, 2);
            txtFondo.LoadImage(getData);

            fondoImagen.texture = txtFondo;
            fondoImagen.texture.name = preKey;

            Vector2 fondoTam = new Vector2(1682, 900);
            Vector2 ajuste;

            // Fits the picture in a 1682x900 box with its aspect ratio kept by using the smaller
            // ratio. A 1000x1000 picture gives 1.682 against 0.9, so it becomes 900x900. A
            // 3364x900 picture gives 0.5 against 1, so it becomes 1682x450.
            if ((fondoTam.x / txtFondo.width) < (fondoTam.y / txtFondo.height))
            {
                ajuste = new Vector2(fondoTam.x / txtFondo.width, fondoTam.x / txtFondo.width);
            }
            else
            {
                ajuste = new Vector2(fondoTam.y / txtFondo.height, fondoTam.y / txtFondo.height);
            }

            fondoImagen.GetComponent<RectTransform>().sizeDelta = new Vector2(txtFondo.width * ajuste.x, txtFondo.height * ajuste.y);
        }

        foreach (string key in ((IDictionary)gameData["pistas"]).Keys)
        {
            String url = "file:///" + Application.persistentDataPath + "/" + GameState.Instance.ActiveUserAge + "_" + GameState.Instance.ActiveUserLanguaje + "/" + ((IDictionary)gameData["pistas"])[key];
            url = url.Replace(" ", "%20");           

            PestanyaImagenPentagramaScript prefab = GameObject.Instantiate(pestanyaPrefab).GetComponent<PestanyaImagenPentagramaScript>();
            // Each copy goes under the template's parent with its local layout kept (false). It is
            // then switched on, whatever the template's own state.
            prefab.transform.SetParent(pestanyaPrefab.transform.parent, false);
            prefab.gameObject.SetActive(true);

            prefab.tituloPestanya.text = key;
            prefab.urlVideo = url;
            pestanyas.Add(prefab);
        }

        // A single track needs no tabs, so its tab is hidden and loadSong starts directly. With
        // several tracks, the first tab selects itself, which also loads its track. With no tracks
        // nothing loads and the audio tool stays hidden.
        if (pestanyas.Count == 1)
        {
            pestanyas[0].gameObject.SetActive(false);

            StartCoroutine(loadSong(pestanyas[0].urlVideo));
        }
        else if (pestanyas.Count > 1)
        {
            pestanyas[0].loadThisSong();
        }

        iTween.ScaleTo(pestanyaEfecto, iTween.Hash("x", 1f, "y", 1f, "time", tiempoMov));

        yield return 0;
    }

    /// <summary>
    /// Greys every tab; loadSong calls it before the chosen tab turns itself white.
    /// </summary>
    public void desselec()
    {
        foreach (PestanyaImagenPentagramaScript pestanya in pestanyas)
        {
            pestanya.desselect();
        }
    }

    public IEnumerator loadSong(string url)
    {
        // StartCoroutine runs this body at once up to the first yield. The reset and the greying
        // of all tabs therefore happen before the tab's loadThisSong sets its own colour, leaving
        // only that tab highlighted.
        revButton();
        desselec();

        audioTool.SetActive(false);

        Debug.Log("URL_ " + url);

        // An "ogg" at the end of the URL is replaced with "mp3"; folder names keep theirs.
        url = System.Text.RegularExpressions.Regex.Replace(url, "ogg$", "mp3");

        WWW www = new WWW(url);
        // Waits for the download; the loop below keeps yielding if it is still not done.
        yield return www;

        while (!www.isDone)
        {
            yield return 0;
        }

        // if there is an error, finish generating clip
        if (www.error != null)
        {
            // On failure the audio tool stays hidden and the AudioSource keeps whatever clip it
            // had.
            Debug.Log("Error: Can't laod movie! - " + www.error);
            yield break;
        }

        // false asks for a 2D clip.
        audio.clip = www.GetAudioClip(false);

        audioTool.SetActive(true);
    }

    /// <summary>
    /// Switches between Pause and Play and shows the sprite for the action the button will do next.
    /// </summary>
    public void tooglePlay()
    {
        if (audio.isPlaying)
        {
            audio.Pause();
            batonPlay.sprite = btnPlay;
        }
        else
        {
            audio.Play();
            batonPlay.sprite = btnPause;
        }
    }

    /// <summary>
    /// Puts playback back to the start: play sprite, slider at 0, audio stopped and the first
    /// picture shown again. loadSong calls it, and so does Update when a track ends.
    /// </summary>
    public void revButton()
    {
        batonPlay.sprite = btnPlay;
        slider.value = 0;
        if (audio != null)
        {
            audio.Stop();
            loadNewImage(preKey);
        }

        audio.time = 0;
    }

    public void closeActivityLineat()
    {
        if (audio != null)
        {
            if (audio.isPlaying)
            {
                audio.Stop();
            }
        }

        StartCoroutine(closeActivity());
    }

    private IEnumerator closeActivity()
    {
        iTween.ScaleTo(pestanyaEfecto, iTween.Hash("x", 0f, "y", 0f, "time", tiempoMov));
        iTween.ScaleTo(pintarElement, iTween.Hash("x", 0f, "y", 0f, "time", tiempoMov));

        // Waits 0.7 s, the 0.5 s shrink plus a margin, so the scene is unloaded only after the
        // panels have shrunk.
        yield return new WaitForSeconds(tiempoMov + 0.2f);

        SceneManager.UnloadScene("ImagenPentagramaScene");
    }

    public void onDown()
    {
        // Pointer down on the slider pauses the progress updates in Update.
        showProgress = false;
    }

    public void onUp()
    {
        // Pointer up seeks to the chosen fraction of the clip, then resumes progress updates. For
        // example, 0.25 of a 120 s clip seeks to 30 s.
        audio.time = Mathf.Clamp(slider.value, 0f, 1f) * audio.clip.length;
        showProgress = true;
    }
    void Update()
    {
        if (audio != null)
        {
            if (audio.isPlaying)
            {
                if (showProgress)
                {
                    // The slider runs from 0 to 1, so 30 s into a 120 s clip gives (3000 / 120) /
                    // 100 = 0.25.
                    slider.value = ((audio.time * 100.0f) / audio.clip.length) / 100f;
                }

                // Each pair of consecutive keys forms an interval [start, next start]. The picture
                // whose interval holds the current time is loaded, unless the texture name shows
                // it is already on screen.
                for (int i = 0; i < imagenes.Keys.Count - 1; i++)
                {
                    float tiempo = float.Parse(imagenes.Keys.ToList()[i + 1]);

                    if (float.Parse(imagenes.Keys.ToList()[i]) <= audio.time && audio.time <= tiempo)
                    {
                        Debug.Log("Carga la imagen " + imagenes.Keys.ToList()[i] + ", time: " + audio.time);
                        if (!fondoImagen.texture.name.Equals(imagenes.Keys.ToList()[i]))
                        {
                            loadNewImage(imagenes.Keys.ToList()[i]);
                        }
                    }
                }
                // Within 0.05 s of the end, the track is reset to the start and the first picture.
                if ((audio.time + 0.05f) > audio.clip.length)
                {
                    revButton();
                }
            }
        }
    }

    /// <summary>
    /// Shows the picture for key, fitted to a 1682x856 box the same way loadData fits its 1682x900
    /// one. If the file is missing, the current picture stays.
    /// </summary>
    void loadNewImage(string key)
    {
        if (File.Exists(imagenes[key]))
        {
            Texture2D txtFondo = null;

            byte[] getData = File.ReadAllBytes(imagenes[key]);
            txtFondo = new Texture2D(2, 2);
            txtFondo.LoadImage(getData);

            fondoImagen.texture = txtFondo;
            fondoImagen.texture.name = key;

            Vector2 fondoTam = new Vector2(1682, 856);
            Vector2 ajuste;

            if ((fondoTam.x / txtFondo.width) < (fondoTam.y / txtFondo.height))
            {
                ajuste = new Vector2(fondoTam.x / txtFondo.width, fondoTam.x / txtFondo.width);
            }
            else
            {
                ajuste = new Vector2(fondoTam.y / txtFondo.height, fondoTam.y / txtFondo.height);
            }

            fondoImagen.GetComponent<RectTransform>().sizeDelta = new Vector2(txtFondo.width * ajuste.x, txtFondo.height * ajuste.y);
        }
    }
}
