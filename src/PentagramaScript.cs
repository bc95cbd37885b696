/*
 * Sets the title to a localized message in upper case at start; atras loads another scene by name.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class PentagramaScript : MonoBehaviour 
{
    public Text titulo;
    void Start()
    {
        titulo.text = Utilities.getLocalizedMessage("pentagramaTxt").ToUpper();
    }

	public void atras()
    {
        SceneManager.LoadScene("PrinvipalViewerScene");
    }
}
