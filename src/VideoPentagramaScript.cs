/*
 * Plays a list of tracks, each with a picture shown while it loads and plays. loadData, which
 * nothing in this class starts, reads the title, background and tracks from the game data, builds
 * one tab per track and loads the first. loadSong greys the tabs, shows the track's picture in the
 * placeholder and downloads the audio. Pressing play swaps the placeholder for imgVideo, and
 * revButton swaps them back. The slider seeks only between downCursor and slider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public class VideoPentagramaScript : MonoBehaviour
{
    public Text tituloCancion;
    public Text subTitulo;
    public RawImage fondoImagen;
    public RawImage imgVideo;
    public RawImage placeholder;
    public Image batonPlay;
    public Image fondoTextura;
    public Image miniatura;
    public Image cartela;
    public GameObject audioTool;
    public GameObject pestanyaEfecto;
    public GameObject pestanyaPrefab;
    public Sprite btnPause;
    public Sprite btnPlay;
    public Sprite indicadorS2;
    public Sprite cartelaS2;
    public Slider posicionSlider;
    public AudioSource audio;

    private List<PestanyaVideoPentagramaScript> pestanyas;
    private float tiempoMov = 0.5f;
    /// <summary>
    /// Set by downCursor and cleared by slider; time seeks only while it is set.
    /// </summary>
    private bool dragging;

    // Use this for initialization
    void Start()
    {
        // The audio tool appears only after loadSong has a clip, and the tab panel grows in when
        // loadData ends.
        audioTool.SetActive(false);
        pestanyaEfecto.transform.localScale = new Vector3(0, 0, 0);
    }

    public IEnumerator loadData(IDictionary gameData)
    {
        imgVideo.gameObject.SetActive(false);
        pestanyas = new List<PestanyaVideoPentagramaScript>();

        tituloCancion.text = (string)gameData["titulo"];
        subTitulo.text = (string)gameData["subTitulo"];

        // The background is shown at its file's pixel size, without the fitting used for track
        // pictures.
        String urlFondo = Application.persistentDataPath+"/"+ GameState.Instance.ActiveUserAge+ "_"+ GameState.Instance.ActiveUserLanguaje+"/" + gameData["fondo"];

        Texture2D txtFondo = null;
        if (File.Exists(urlFondo))
        {
            byte[] getData = File.ReadAllBytes(urlFondo);
            txtFondo = new Texture2D(2, 2);
            txtFondo.LoadImage(getData);

            fondoImagen.texture = txtFondo;
            fondoImagen.GetComponent<RectTransform>().sizeDelta = new Vector2(txtFondo.width, txtFondo.height);
        }

        foreach (string key in ((IDictionary)gameData["pistas"]).Keys)
        {
            String url = Application.persistentDataPath + "/" + GameState.Instance.ActiveUserAge + "_" + GameState.Instance.ActiveUserLanguaje + "/" + ((IDictionary)gameData["pistas"])[key];
            // Each track's picture comes from "fondos" under the same key as its "pistas" entry.
            String urlImage = Application.persistentDataPath+"/" + GameState.Instance.ActiveUserAge + "_" + GameState.Instance.ActiveUserLanguaje+"/"+ ((IDictionary)gameData["fondos"])[key];

            PestanyaVideoPentagramaScript prefab = GameObject.Instantiate(pestanyaPrefab).GetComponent<PestanyaVideoPentagramaScript>();
            prefab.transform.SetParent(pestanyaPrefab.transform.parent, false);
            prefab.gameObject.SetActive(true);

            prefab.tituloPestanya.text = key;
            prefab.urlVideo = url;
            prefab.urlImage = urlImage;
            pestanyas.Add(prefab);
        }

        // With one track, its tab is hidden and the track loads at once. With more, the first tab
        // selects itself, which loads its track and highlights it.
        if (pestanyas.Count < 2)
        {
            pestanyas[0].gameObject.SetActive(false);

            StartCoroutine(loadSong(pestanyas[0].urlVideo, pestanyas[0].urlImage));
        }
        else {
            pestanyas[0].loadThisSong();
        }

        iTween.ScaleTo(pestanyaEfecto, iTween.Hash("x", 1f, "y", 1f, "time", tiempoMov));

        yield return 0;
    }

    public void downCursor()
    {
        dragging = true;
    }

    public void slider()
    {
        dragging = false;
    }

    public void time()
    {
        // Seeks only while the user drags the slider; it runs from 0 to 1 as a fraction of the
        // clip, as in ImagenPentagramaScript.
        if (dragging)
        {
            audio.time = Mathf.Clamp(posicionSlider.value, 0f, 1f) * audio.clip.length;
        }
    }

    public void desselec()
    {
        foreach (PestanyaVideoPentagramaScript pestanya in pestanyas)
        {
            pestanya.desselect();
        }
    }

    public IEnumerator loadSong(string url,string urlImage)
    {
        // This part runs at once up to the first yield, so the tabs are greyed before the calling
        // tab turns itself white.
        revButton();
        desselec();

        audio.Stop();
        audioTool.SetActive(false);

        // The track's picture is shown in the placeholder while the audio downloads.
        loadImage(urlImage);

        // The track URLs from loadData are plain paths, and WWW reads local files only through a
        // file:// URL.
        url = "file:///" + url;
        url = url.Replace(" ", "%20");

        Debug.Log("URL_ " + url);

        WWW www = new WWW(url);
        yield return www;

        while (!www.isDone)
        {
            yield return 0;
        }

        // if there is an error, finish generating clip
        if (www.error != null)
        {
            // On failure the audio tool stays hidden.
            Debug.Log("Error: Can't laod movie! - " + www.error);
            yield break;
        }

        // false asks for a 2D clip, and the tool is shown only once a clip is in place.
        audio.clip = www.GetAudioClip(false);

        audioTool.SetActive(true);
    }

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

            // Starting playback replaces the placeholder with imgVideo, which loadImage gave the
            // same picture and size.
            imgVideo.gameObject.SetActive(true);
            placeholder.gameObject.SetActive(false);
        }
    }
 

    private IEnumerator playAsync()
    {
        Debug.Log("Play");

        yield return new WaitForSeconds(0.15f);
    }

    /// <summary>
    /// Shows the placeholder again and resets the button to Play. loadSong stops the audio itself
    /// separately.
    /// </summary>
    public void revButton()
    {
        imgVideo.gameObject.SetActive(false);
        placeholder.gameObject.SetActive(true);

        batonPlay.sprite = btnPlay;
    }

    public void closeActivityLineat()
    {
        StartCoroutine(closeActivity());
    }

    private IEnumerator closeActivity()
    {
        iTween.ScaleTo(pestanyaEfecto, iTween.Hash("x", 0f, "y", 0f, "time", tiempoMov));

        yield return new WaitForSeconds(tiempoMov + 0.2f);

        // This screen destroys its own GameObject instead of unloading a scene.
        Destroy(this.gameObject);
    }

    public void loadImage(string filePath)
    {
        Texture2D txtFondo = null;
        if (File.Exists(filePath))
        {
            byte[] getData = File.ReadAllBytes(filePath);
            txtFondo = new Texture2D(2, 2);
            txtFondo.LoadImage(getData);

            placeholder.texture = txtFondo;
            imgVideo.texture = txtFondo;

            // Fits the picture inside 1682x900 with its aspect ratio kept, as the pictures with
            // music screen does above its audio tool.
            Vector2 fondoTam = new Vector2(1682, 900);
            Vector2 ajuste;

            if ((fondoTam.x / txtFondo.width) < (fondoTam.y / txtFondo.height))
            {
                ajuste = new Vector2(fondoTam.x / txtFondo.width, fondoTam.x / txtFondo.width);
            }
            else
            {
                ajuste = new Vector2(fondoTam.y / txtFondo.height, fondoTam.y / txtFondo.height);
            }

            placeholder.GetComponent<RectTransform>().sizeDelta = new Vector2(txtFondo.width * ajuste.x, txtFondo.height * ajuste.y);
            imgVideo.GetComponent<RectTransform>().sizeDelta = new Vector2(txtFondo.width * ajuste.x, txtFondo.height * ajuste.y);
        }
    }
}
