/*
 * Paints into the texture of the Lienzo renderer. Start caches that texture's size and a Color32
 * copy of its pixels. Draw maps a point from Lienzo's local scale to texture pixels, walks a line
 * from the previous point, stamps each step into the cached buffer through DrawPoint, and writes
 * the buffer back to the texture. hasPrevious and previousPoint join consecutive Draw calls into
 * one stroke, and Update clears hasPrevious whenever no touch is down. The coroutines mark the
 * last TouchedPoints in other ways: cloned Brush objects, single pixels, or the brush texture
 * blitted through a temporary RenderTexture.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// Modified script from http://forum.unity3d.com/threads/onmouseover-drawing-white-blur-circle-fade-out.223877/#post-1717093
/// </summary>
public class PaintToolController : MonoBehaviour
{
    #region VARIABLES
    /// <summary>
    /// The size of the printed brush.
    /// </summary>
    public int brushSize = 4;

    /// <summary>
    /// The color of the brush.
    /// </summary>
    public Color brushColor = Color.green;

    public Color backgroundColor = Color.white;
    public Transform Brush;

    /// <summary>
    /// The drawable texture.
    /// </summary>
    public Transform Lienzo;
    private Texture2D texLienzo;
    /// <summary>
    /// Working copy of the canvas pixels in row-major order, at index y * texWidth + x; DrawPoint
    /// writes here and Draw pushes the whole array back with SetPixels32.
    /// </summary>
    private Color32[] colors32Draw;
    private int texWidth;
    private int texHeight;

    /// <summary>
    /// True if a previous point exists.
    /// </summary>
    private bool hasPrevious = false;

    private List<Color> fill = new List<Color>();
    private bool touching = false;

    /// <summary>
    /// The previous point in 2D texture coordinates.
    /// </summary>
    private Vector2 previousPoint = Vector2.zero;
    /// <summary>
    /// Taken from the tk2dCamera instance in Start; Update casts its touch ray through it.
    /// </summary>
    private Camera viewCamera;

    /// <summary>
    /// The touched points.
    /// </summary>
    private List<Vector3> TouchedPoints;

    #endregion //VARIABLES

    #region Unity Callbacks

    void Start()
    {
        touching = false;

        Debug.Log("---------------- Cargando textura lienzo.");
        // GetPixels32 below needs this texture to be readable, and Start must run before Draw uses
        // the cached size and buffer.
        texLienzo = Lienzo.GetComponent<Renderer>().material.mainTexture as Texture2D;
        texWidth = texLienzo.width;
        texHeight = texLienzo.height;
        // The buffer is copied only once, so pixels written to the texture by other means later
        // are overwritten the next time Draw writes the buffer back.
        colors32Draw = (Lienzo.GetComponent<Renderer>().material.mainTexture as Texture2D).GetPixels32();
        Debug.Log("---------------- Cargando textura lienzo.OK.");

        viewCamera = tk2dCamera.Instance.GetComponent<Camera>();
        if (viewCamera == null)
        {
            Debug.Log("No hay camara.");
        }
    }

    // Update is called once per frame
    void Update()
    {
        //Solo con un toque
        if (Input.touchCount < 1)
        {
            // Without a touch the stroke ends, so the next Draw starts a fresh point instead of a
            // line from the old one.
            hasPrevious = false;
            return;
        }

        Touch touch = Input.GetTouch(0);

        Ray ray = viewCamera.ScreenPointToRay(touch.position);
        Debug.Log("SCREENHEIGHT" + Screen.height + "      RAY POSITION : " + ray.GetPoint(0.0f).x + "," + ray.GetPoint(0.0f).y);
    }

    void gotoBack()
    {
        Application.LoadLevel("MainMenu_scene");
    }

    /// <summary>
    /// Needs at least one entry in TouchedPoints. One entry gives a single brush clone; more give
    /// 20 clones spread over the segment from the second-last point to the last.
    /// </summary>
    IEnumerator PaintBrush()
    {
        //PONIENDO UNA BRUSH NUEVA
        if (TouchedPoints.Count <= 1)
        {
            //DIBUJANDO UN PUNTO
            Vector3 vecPoint = TouchedPoints[TouchedPoints.Count - 1]; //punto
            Transform newBrush = Instantiate(Brush, new Vector3(vecPoint.x, vecPoint.y, -1f), Quaternion.identity);
            newBrush.gameObject.SetActive(true);
            Debug.Log(">>>>>>> Poniendo punto unico.");
        }
        else
        {
            //Calculando puntos
            Vector3 vecPoint = TouchedPoints[TouchedPoints.Count - 1]; //punto
            Vector3 lastVecPoint = TouchedPoints[TouchedPoints.Count - 2]; //punto

            // t starts at 0.05 and steps by 0.05, so the 20 samples run 0.05, 0.10 … 1.0 along
            // the segment.
            float t = 0.05f;
            for (int i = 0; i < 20; i++)
            {
                Vector3 lerpedVector = Vector3.Lerp(lastVecPoint, vecPoint, t);
                Transform newBrush = Instantiate(Brush, new Vector3(lerpedVector.x, lerpedVector.y, -1f),
                    Quaternion.identity);
                newBrush.gameObject.SetActive(true);
                t += 0.05f;
            }
        }

        yield return 0;
    }

    IEnumerator PaintPixel()
    {
        Texture2D myTexture = Lienzo.GetComponent<Renderer>().material.mainTexture as Texture2D;
        Color paintColor = new Color(0f, 0f, 255f, 1f);
        if (TouchedPoints.Count <= 1)
        {
            Vector3 vecPoint = TouchedPoints[TouchedPoints.Count - 1]; //punto
            // The point is used directly as texture pixel coordinates; the centre and six of its
            // neighbours are set, without the (-1, +1) and (+1, -1) corners.
            myTexture.SetPixel((int)vecPoint.x, (int)vecPoint.y, paintColor);
            myTexture.SetPixel((int)vecPoint.x - 1, (int)vecPoint.y - 1, paintColor);
            myTexture.SetPixel((int)vecPoint.x + 1, (int)vecPoint.y + 1, paintColor);
            myTexture.SetPixel((int)vecPoint.x + 1, (int)vecPoint.y, paintColor);
            myTexture.SetPixel((int)vecPoint.x, (int)vecPoint.y + 1, paintColor);
            myTexture.SetPixel((int)vecPoint.x, (int)vecPoint.y - 1, paintColor);
            myTexture.SetPixel((int)vecPoint.x - 1, (int)vecPoint.y, paintColor);
            myTexture.Apply();
        }
        else
        {
            //Calculando puntos
            Vector3 vecPoint = TouchedPoints[TouchedPoints.Count - 1]; //punto
            Vector3 lastVecPoint = TouchedPoints[TouchedPoints.Count - 2]; //punto

            float t = 0.05f;
            for (int i = 0; i < 20; i++)
            {
                Vector3 lerpedVector = Vector3.Lerp(lastVecPoint, vecPoint, t);
                myTexture.SetPixel((int)lerpedVector.x, (int)lerpedVector.y, paintColor);
                myTexture.Apply();
                t += 0.05f;
            }
        }

        yield return 0;
    }

    /// <summary>
    /// Paints the on RenderTexture.
    /// </summary>
    /// <returns>The on render texture.</returns>
    IEnumerator PaintRenderTexture()
    {
        Texture2D myTexture = Lienzo.GetComponent<Renderer>().material.mainTexture as Texture2D;
        Texture2D myBrushTex = Brush.GetComponent<Renderer>().material.mainTexture as Texture2D;
        Vector3 vecPoint = TouchedPoints[TouchedPoints.Count - 1]; //punto
        // This local brushSize hides the field, so the stamp here is always 10 pixels wide; for a
        // point (50, 30) the brush is drawn in the 10 by 10 rect starting at (45, 25).
        float brushSize = 10f;
        int texWidth = myTexture.width;
        int texHeight = myTexture.height;
        // Render the original texture to the RenderTexture
        RenderTexture tmp = RenderTexture.GetTemporary(texWidth, texHeight, 0, RenderTextureFormat.ARGB32);
        Graphics.Blit(myTexture, tmp);
        RenderTexture.active = tmp;
        float brushOffset = brushSize / 2.0f;
        Graphics.DrawTexture(new Rect(vecPoint.x - brushOffset, vecPoint.y - brushOffset, brushSize, brushSize), myBrushTex);
        // ReadPixels copies from the active RenderTexture, which is why tmp was made active first;
        // Apply then uploads the result.
        myTexture.ReadPixels(new Rect(0, 0, texWidth, texHeight), 0, 0, true);
        myTexture.Apply();
        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(tmp);

        yield return 0;
    }

    IEnumerator Paint32(Vector2 point)
    {
        Debug.Log("-------------> Pintando.");
        Debug.Log("-------------> Pintando.OK");

        yield return 0;
    }

    /// <summary>
    /// Writes only into colors32Draw; the texture changes when Draw calls SetPixels32. point must
    /// already be in texture pixels.
    /// </summary>
    private void DrawPoint(Vector2 point)
    {
        int centerX = (int)point.x;
        int centerY = (int)point.y;
        // Example: brushSize 5 gives radius 2, so the square runs from centre - 2 to centre + 2,
        // exactly five pixels each way.
        int radius = brushSize / 2;
        int idxX = 0;
        int idxY = 0;

        //For very small pixels the point is invisible
        if (brushSize < 3)
        {
            // This branch paints from the centre, u in [0, brushSize) and v in [0, brushSize].
            for (int u = 0; u < brushSize; u++)
            {
                // Example: brushSize 2 at centre (10, 10) covers x 10 to 11 and y 10 to 12, six
                // pixels, each bounds-checked.
                for (int v = 0; v <= brushSize; v++)
                {
                    int posX = centerX + u;
                    int posY = centerY + v;
                    //Check for boundaries
                    if (posX >= 0 && posX < texWidth && posY >= 0 && posY < texHeight)
                    {
                        colors32Draw[posY * texWidth + posX] = brushColor;
                    }
                }
            }
        }
        else
        {
            for (int i = centerX - radius; i <= centerX + radius; i++)
            {
                idxY = 0;
                for (int j = centerY - radius; j <= centerY + radius; j++)
                {
                    //Check for boundaries
                    if (i >= 0 && i < texWidth && j >= 0 && j < texHeight)
                    {
                        // fill is read as a brushSize × brushSize mask indexed [idxY * brushSize +
                        // idxX].
                        if (brushColor.Equals(fill[idxY * brushSize + idxX]))
                        {
                            // Painting with the background colour writes it with alpha 0; white
                            // becomes (255, 255, 255, 0), a transparent pixel.
                            if (brushColor != backgroundColor)
                                colors32Draw[j * texWidth + i] = brushColor;
                            else
                                colors32Draw[j * texWidth + i] = new Color32((byte)(backgroundColor.r * 255), (byte)(backgroundColor.g * 255), (byte)(backgroundColor.b * 255), 0);
                        }
                    }
                    // idxY advances even for pixels skipped at the texture edge, which keeps the
                    // mask aligned. The breaks cap each loop at brushSize steps: with brushSize 4
                    // the range centre - 2 to centre + 2 has five pixels, but only four are
                    // visited.
                    idxY++;
                    if (idxY == brushSize)
                        break;
                }
                idxX++;
                if (idxX == brushSize)
                    break;
            }
        }
    }

    private void Draw(Vector2 point)
    {
        // Converts from Lienzo's local scale to pixels: point.x 0.5 with scale 2 and width 512
        // gives x = 0.5 / 2 * 512 = 128.
        int x = (int)(point.x / Lienzo.transform.localScale.x * texWidth);
        int y = (int)(point.y / Lienzo.transform.localScale.y * texHeight);

        point = new Vector2(x, y);
        Debug.Log("Punto dibujando: " + x + ", " + y);
        // The mask DrawPoint reads: a full brushSize × brushSize square of brushColor, built once
        // for all the stamps of this call.
        fill.Clear();
        for (int k = 0; k < brushSize * brushSize; k++) { fill.Add(brushColor); }
        // Steps a Bresenham line from the previous point to this one, stamping both ends and every
        // step between.
        if (hasPrevious)
        {
            int x0 = (int)previousPoint.x;
            int y0 = (int)previousPoint.y;
            int dx = (int)Mathf.Abs(point.x - x0);
            int dy = (int)Mathf.Abs(point.y - y0);
            int sx = -1;
            if (x0 < point.x)
            {
                sx = 1;
            }
            int sy = -1;
            if (y0 < point.y)
            {
                sy = 1;
            }
            //Correccion brushSize
            if (brushSize > 40)
            {
                // Above 40 the step grows to brushSize / 10 pixels; brushSize 50 gives steps of 5,
                // so fewer overlapping stamps are drawn.
                sx = sx * brushSize / 10;
                sy = sy * brushSize / 10;
            }
            int err = dx - dy;
            while (true)
            {
                DrawPoint(new Vector2(x0, y0));
                if (x0 == (int)point.x && y0 == (int)point.y) { break; }
                int e2 = 2 * err;
                if (e2 > -dy)
                {
                    err -= dy;
                    x0 += sx;
                    // The clamps stop an enlarged step from passing the end coordinate, so the
                    // exit test above can still match it.
                    if ((sx > 0 && x0 > (int)point.x) || (sx < 0 && x0 < (int)point.x))
                    {
                        x0 = (int)point.x;
                    }
                }
                if (e2 < dx)
                {
                    err += dx;
                    y0 += sy;
                    if ((0 < sy && (int)point.y < y0) || (0 > sy && (int)point.y > y0))
                    {
                        y0 = (int)point.y;
                    }
                }
            }
        }
        else
        {
            DrawPoint(point);
        }
        //Apply High light
        Texture2D texColor = Lienzo.GetComponent<Renderer>().material.mainTexture as Texture2D;
        texColor.SetPixels32(colors32Draw);
        texColor.Apply();

        // The next call draws from this point; Update clears hasPrevious when no finger is down, so
        // a new stroke does not join the last one.
        hasPrevious = true;
        previousPoint = point;
    }

    #endregion //Unity Callbacks
}
