/*
 * Fades a full-screen Image, where alpha 1 means the screen is covered. After each level load it
 * restarts at alpha 1 and fades out. goToScene, run as a coroutine, fades in from 0 and loads the
 * named scene once fadeTime has passed. Update moves alpha while canFade is set, stops at 0 or 1,
 * and hides the image at 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.UI;

public class PanelFade : MonoBehaviour {
    public Image fadeImage;
    private float alpha = 1;
    private bool canFade = false;
    private int fadeDir=1;
    float fadeTime = 0.5f;

    void Awake()
    {
        fadeImage.color = new Color(1,1,1,1);
        fadeImage.gameObject.SetActive(true);
    }

    void OnLevelWasLoaded( int level )
    {
        alpha = 1;
        beginFade(-1);
    }

    public void beginFade( int direction )
    {
        fadeImage.gameObject.SetActive(true);
        fadeDir = direction;
        canFade = true;
    }

    public IEnumerator goToScene( string sceneName )
    {
        alpha = 0;
        beginFade( 1 );
        yield return new WaitForSeconds( fadeTime );
        SceneManager.LoadScene(sceneName);
    }

    void Update()
    {
        if( canFade )
        {
            if (gameObject.GetComponentInChildren<RawImage>() != null)
            {
                gameObject.GetComponentInChildren<RawImage>().gameObject.SetActive(true);
            }
            // Example: with fadeTime 0.5, a 0.02 s frame changes alpha by 0.04, so a full fade
            // takes about 25 such frames.
            alpha += fadeDir * Time.deltaTime / fadeTime;
            alpha = Mathf.Clamp01( alpha );
            fadeImage.color = new Color( fadeImage.color.r, fadeImage.color.g, fadeImage.color.b, 
                alpha);
            if( fadeImage.color.a <= 0 || fadeImage.color.a >=1 )
            {
                canFade = false;
            }
            if( fadeImage.color.a <= 0 )
            {
                fadeImage.gameObject.SetActive(false);
            }
        }
    }
}
