/*
 * Fades a full-screen sprite between opaque and clear, and uses it to cover scene changes. The
 * goToScene coroutines fade to opaque and then load a scene. When the new scene loads,
 * OnLevelWasLoaded fades back to clear. The moving flag makes repeated requests do nothing until
 * that load happens. The BoxCollider is switched on while a fade runs and off when it ends.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SQLite4Unity3d;
using System;

public class FadeScript : MonoBehaviour
{

    public tk2dTiledSprite fadeSprite;
    private int zOrder = -1000;
    private float alpha = 1.0f;
    private int fadeDir = 1;
    private float fadeTime = 0.5f;
    private bool canFade;
    private bool moving;


    /// <summary>
    /// The scene starts fully opaque and waits for a beginFade call, such as the one
    /// OnLevelWasLoaded makes.
    /// </summary>
    void Start()
    {
        gameObject.GetComponent<BoxCollider>().enabled = true;
        fadeSprite.color = new Color(fadeSprite.color.r,fadeSprite.color.g,fadeSprite.color.b,1.0f);
        gameObject.GetComponent<tk2dCameraAnchor>().AnchorCamera = GameObject.Find("MainCamera").GetComponent<Camera>();

    }
    void Update()
    {
        if (canFade)
        {
            // Alpha moves by deltaTime divided by fadeTime each frame. With fadeTime 0.5 at 60
            // fps, each step is about 0.033, so a full fade takes about 30 frames. Clamping lets
            // alpha reach exactly 0 or 1 so the end check below fires.
            alpha += fadeDir * Time.deltaTime / fadeTime;
            alpha = Mathf.Clamp01(alpha);
            fadeSprite.color = new Color(fadeSprite.color.r, fadeSprite.color.g, fadeSprite.color.b, alpha);

            if (fadeSprite.color.a <= 0 || fadeSprite.color.a >= 1.0f)
            {

                canFade = false;
                gameObject.GetComponent<BoxCollider>().enabled = false;

            }

        }


    }
    /// <summary>
    /// A direction of 1 fades toward opaque and -1 toward clear.
    /// </summary>
    public void beginFade(int direction)
    {
        fadeDir = direction;
        canFade = true;
        gameObject.GetComponent<BoxCollider>().enabled = true;


    }

    public IEnumerator goToScene(string sceneName)
    {
        if (moving) yield break;

        moving = true;

        alpha = 0.0f;
        beginFade(1);
        yield return new WaitForSeconds(fadeTime);

        SceneManager.LoadSceneAsync(sceneName);


    }

    /// <summary>
    /// Unlike goToScene, this starts loading before the fade, so the fade runs while the load is in
    /// progress.
    /// </summary>
    public IEnumerator goToSceneGame(string sceneName)
    {
        if (moving) yield break;
        SceneManager.LoadSceneAsync(sceneName);

        moving = true;

        alpha = 0.0f;
        beginFade(1);
        yield return new WaitForSeconds(fadeTime);

    }




    /// <summary>
    /// Like goToScene, the moving flag ignores repeat calls until OnLevelWasLoaded clears it.
    /// </summary>
    public IEnumerator goToScene(string sceneName, AudioSource sonido)
    {
        if (moving) yield break;

        moving = true;

        alpha = 0.0f;
        beginFade(1);
        yield return new WaitForSeconds(fadeTime);

        SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);

    }



    /// <summary>
    /// Clears moving so the next scene change is accepted, and fades from opaque to clear over the
    /// new scene.
    /// </summary>
    void OnLevelWasLoaded()
    {

        moving = false;
        alpha = 1.0f;
        beginFade(-1);


    }


}
