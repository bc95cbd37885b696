/*
 * While the left mouse button is held, Update converts the cursor to a pixel of the sprite's
 * texture, and UpdateTexture swaps in a new sprite whose texture is a copy with a filled disc of
 * InitialColor at that pixel. pressedPixel carries the pixel from Update to CopyTexture2D, so it
 * must be set before the copy is made. Each call allocates a full-size texture.
 */
using UnityEngine;

public class NewPaintToolScript : MonoBehaviour
{

    RaycastHit2D hitInfo;
    public float radius;
    public Color InitialColor;
    Vector2 pressedPixel;

    private void Update(){
        if(Input.GetMouseButton(0)){
            Vector3 worldPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            hitInfo = Physics2D.Raycast(worldPoint,Vector2.zero);
            // The pressed point in the sprite's texture pixels.
            Sprite sprite = GetComponent<SpriteRenderer>().sprite;
            // Example: 100 pixels per unit and a pivot of (64, 64) map a local point (0.5, -0.2)
            // to pixel (114, 44).
            pressedPixel = (Vector2)(transform.InverseTransformPoint(worldPoint) * sprite.pixelsPerUnit) + sprite.pivot;
            UpdateTexture();
            if(hitInfo){
                UpdateTexture();
            }
        }
        if(Input.GetMouseButtonUp(0)){
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Builds a new texture of the same size with a disc of InitialColor, radius 'radius', centred
    /// at the pressed pixel; the source must be readable.
    /// </summary>
    public Texture2D CopyTexture2D(Texture2D copiedTexture2D)
    {
        Texture2D texture = new Texture2D(copiedTexture2D.width, copiedTexture2D.height);
        texture.filterMode = FilterMode.Bilinear;
        texture.wrapMode = TextureWrapMode.Clamp;
        float x = pressedPixel.x;
        float y = pressedPixel.y;
        for (var x1 = 0; x1 < texture.width; x1++)
        {
            for (var y1 = 0; y1 < texture.height; y1++)
            {
                float dx = x1 - x;
                float dy = y1 - y;

                // Squared distances avoid a square root: with radius 3, an offset of (2, 2) gives
                // 8 <= 9, so that pixel is painted.
                if (dx*dx +dy*dy <= radius*radius)
                {
                    texture.SetPixel(x1, y1, InitialColor);
                }
                else
                {
                    texture.SetPixel(x1, y1, copiedTexture2D.GetPixel(x1, y1));
                }
            }
        }
        texture.Apply();
        return texture;
    }

    public void UpdateTexture()
    {
        Debug.Log("UpdateTexture");
        SpriteRenderer spriteR = this.gameObject.GetComponent<SpriteRenderer>();
        Texture2D modTexture = CopyTexture2D(spriteR.sprite.texture);
        // The name is kept because Sprite.Create returns a new sprite.
        string name = spriteR.sprite.name;
        spriteR.sprite = Sprite.Create(modTexture,spriteR.sprite.rect, new Vector2(0.5f,0.5f));
        spriteR.sprite.name = name;
    }
}
