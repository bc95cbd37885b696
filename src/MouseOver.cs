/*
 * Logs when the mouse is over or leaves this object's collider, but only while activo is true;
 * Unity calls both handlers by name.
 */
using UnityEngine;
using UnityEngine.UI;

public class MouseOver : MonoBehaviour
{

    public Texture2D customCursor;
    public Image cursorDeMierda;

    public bool activo;
    // Use this for initialization
    void Start()
    {

    }

    private void OnMouseOver()
    {
        if (!activo)
            return;
        Debug.Log("On Mouse Over...");
    }



    private void OnMouseExit()
    {
        if (!activo)
            return;
        Debug.Log("On Mouse Exit...");
    }
}
