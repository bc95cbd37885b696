/*
 * Shows a slideshow of pictures from the game data's "fondos" entries, paged with previous and
 * next buttons and an "n de N" indicator. loadData fills the map, sets up the buttons and shows
 * picture "0". goNext and goPrev move a shared index and call loadImage, which fits the picture
 * and refreshes the indicator. Closing shrinks the panels, then unloads the scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ImagenesActivityScript : MonoBehaviour
{
    public Text tituloCancion;
    public Text subTitulo;
    public Text indicador;
    public RawImage fondoImagen;

    public GameObject pestanyaEfecto;
    public GameObject botonePre;
    public GameObject botonNext;
    public GameObject pintarElement;

    /// <summary>
    /// Position of the shown picture. Pictures are looked up by index.ToString(), so the keys need
    /// to run "0", "1", "2" and so on without gaps.
    /// </summary>
    int index;

    private Dictionary<string, string> imagenes;

    private float tiempoMov = 0.5f;

    // Start is called before the first frame update
    void Start()
    {
        pestanyaEfecto.transform.localScale = new Vector3(0, 0, 0);
        
        StartCoroutine(loadData(GameState.Instance.GameData));
    }

    public IEnumerator loadData(IDictionary gameData)
    {
        tituloCancion.text = (string)gameData["titulo"];
        subTitulo.text = (string)gameData["subTitulo"];

        imagenes = new Dictionary<string, string>();
       
        foreach (string key in ((IDictionary)gameData["fondos"]).Keys)
        {
            String url = Application.persistentDataPath + "/" + GameState.Instance.ActiveUserAge + "_" + GameState.Instance.ActiveUserLanguaje + "/" + ((IDictionary)gameData["fondos"])[key];

            imagenes.Add(key, url);
        }

        // With fewer than two pictures there is nothing to page through, so both buttons and the
        // indicator are hidden. Otherwise the first picture shows with only Next active.
        if (((IDictionary)gameData["fondos"]).Keys.Count < 2)
        {
            botonePre.SetActive(false);
            botonNext.SetActive(false);
            indicador.text = "";
        }
        else
        {
            botonePre.SetActive(false);
            botonNext.SetActive(true);
            indicador.text = "1 de " + imagenes.Keys.Count;
        }

        // loadImage reads index for the indicator before index is set below. On the first load it
        // is already 0.
        loadImage(imagenes["0"]);

        index = 0;

        iTween.ScaleTo(pestanyaEfecto, iTween.Hash("x", 1f, "y", 1f, "time", tiempoMov));

        yield return 0;
    }

    public void loadImage(string filePath)
    {
        Texture2D txtFondo = null;
        if (File.Exists(filePath))
        {
            byte[] getData = File.ReadAllBytes(filePath);
            txtFondo = new Texture2D(2, 2);
            txtFondo.LoadImage(getData);

            fondoImagen.texture = txtFondo;

            // Fits the picture in a 1682x1116 box with its aspect ratio kept. A 2000x1000 picture
            // scales by min(0.841, 1.116) = 0.841, to about 1682x841.
            Vector2 fondoTam = new Vector2(1682, 1116);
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

        // The indicator is written only when there is more than one picture, matching loadData
        // leaving it empty otherwise.
        if (imagenes.Keys.Count > 1)
        {
            indicador.text = (index + 1) + " de " + imagenes.Keys.Count;
        }
    }

    public void goNext()
    {
        index += 1;
        botonePre.SetActive(true);
        loadImage(imagenes[index.ToString()]);

        // Next is hidden on the last picture. With 3 pictures, going from index 1 to 2 reaches
        // Count - 1 = 2.
        if (index >= imagenes.Keys.Count-1)
        {
            botonNext.SetActive(false);
        }
    }

    public void goPrev()
    {
        index -= 1;
        botonNext.SetActive(true);
        loadImage(imagenes[index.ToString()]);

        // Prev is hidden again once the first picture is reached.
        if (index <= 0)
        {
            botonePre.SetActive(false);
        }
    }

    public void closeActivityLineat()
    {
        StartCoroutine(closeActivity());
    }

    private IEnumerator closeActivity()
    {
        iTween.ScaleTo(pestanyaEfecto, iTween.Hash("x", 0f, "y", 0f, "time", tiempoMov));
        iTween.ScaleTo(pintarElement, iTween.Hash("x", 0f, "y", 0f, "time", tiempoMov));

        // Waits out the 0.5 s shrink plus 0.2 s before the scene is unloaded.
        yield return new WaitForSeconds(tiempoMov + 0.2f);

        SceneManager.UnloadScene("ImagenScene");
    }
}
