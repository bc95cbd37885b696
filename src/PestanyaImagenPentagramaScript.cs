/*
 * One track tab of the pictures-with-music screen: selecting it starts the parent's loadSong for
 * its track and turns the tab white, while desselect greys it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PestanyaImagenPentagramaScript : MonoBehaviour
{
    public Text tituloPestanya;
    public Image pestanyaImg;
    public string urlVideo;

    public ImagenPentagramaScript parent;

    public void loadThisSong()
    {
        StartCoroutine(parent.loadSong(urlVideo));
        pestanyaImg.color = new Color(1, 1, 1, 1);
    }

    public void desselect()
    {
        pestanyaImg.color = new Color(119f / 255f, 119f / 255f, 119f / 255f, 1);
    }
}
