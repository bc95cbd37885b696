/*
 * Draws single pixels onto a texture the size of the screen, following one touch. Start must run
 * first: it builds that texture and attaches it to this object's material. After that, each
 * frame's touch phase either paints a dot or updates the finger drag values.
 */
using UnityEngine;

public class PaintTouchControl : MonoBehaviour {

    public float slideMagnitudeX;
    public float slideMagnitudeY;
    public Color fillColor;
    public float tolerance;
    public int x;
    public int y;
    public Texture2D texture;

    Vector2 leftFingerPos = Vector2.zero;
    Vector2 leftFingerLastPos = Vector2.zero;
    Vector2 leftFingerMovedBy = Vector2.zero;

    public int resWidth;
    public int resHeight;
 
    void Start()
    {
        resWidth = Screen.width;
        resHeight = Screen.height;
        // Matching the screen size lets touch positions in pixels index the texture directly, with
        // no scaling.
        Texture2D tex = new Texture2D(resWidth, resHeight);
        GetComponent<Renderer>().material.mainTexture = tex;
        texture = tex;
        for (int y = 0; y < tex.height; ++y)
         {
             for (int x = 0; x < tex.width; ++x)
             {
                 // Sets a starting image split along the diagonal: pixel (5,2) is white and (2,5)
                 // is red.
                 Color color = (x > y ? Color.white : Color.red);
                 tex.SetPixel(x, y, color);
             }
         }
         tex.Apply();
    }
 
    void Update()
    {
        // These are reassigned every frame, so any value set in the Inspector is overwritten.
        fillColor = Color.red;
        tolerance = 50.0f;
          
        // Frames with zero touches, or with two or more, are ignored entirely.
        if (Input.touchCount == 1) {
            Touch t = Input.GetTouch(0);
            Debug.Log(t.position);
              
            if(t.phase == TouchPhase.Began){
                leftFingerPos = Vector2.zero;
                leftFingerLastPos = Vector2.zero;
                leftFingerMovedBy = Vector2.zero;
                slideMagnitudeX = 0.0f;
                slideMagnitudeY = 0.0f;
                  
                leftFingerPos = t.position;
                  
                x = (int)t.position.x;
                y = (int)t.position.y;
                  
                // Apply uploads the change to the GPU; without it the painted pixel would not
                // show.
                texture.SetPixel(x, y, fillColor);
                texture.Apply();
            }
              
            else if(t.phase == TouchPhase.Moved){
                  
                // The difference is measured from the previous frame's position, not from where
                // the touch began.
                leftFingerMovedBy = t.position - leftFingerPos;
                leftFingerLastPos = leftFingerPos;
                leftFingerPos = t.position;
                  
                // Dividing by screen size gives a fraction, so a 100-pixel move across a
                // 1000-pixel-wide screen yields 0.1.
                slideMagnitudeX = leftFingerMovedBy.x / Screen.width;
                slideMagnitudeY = leftFingerMovedBy.y / Screen.height;
            }
              
            else if(t.phase == TouchPhase.Stationary){
                leftFingerLastPos = leftFingerPos;
                leftFingerPos = t.position;
                  
                slideMagnitudeX = 0.0f;
                slideMagnitudeY = 0.0f;
            }
              
            else if(t.phase == TouchPhase.Ended ||
                     t.phase == TouchPhase.Canceled){
                slideMagnitudeX = 0.0f;
                slideMagnitudeY = 0.0f;
            }
        }
    }
}
