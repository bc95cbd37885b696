/*
 * One track tab of the video screen, holding a track path and a picture path. Selecting it starts
 * the parent's loadSong with both and turns the tab white; desselect greys it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PestanyaVideoPentagramaScript : MonoBehaviour
{
    public Text tituloPestanya;
    public Image pestanyaImg;
    public string urlVideo;
    public string urlImage;

    public VideoPentagramaScript parent;

    public void loadThisSong()
    {
        StartCoroutine(parent.loadSong(urlVideo, urlImage));
        pestanyaImg.color = new Color(1, 1, 1, 1);
    }

    public void desselect()
    {
        pestanyaImg.color = new Color(119f / 255f, 119f / 255f, 119f / 255f, 1);
    }
}
