/*
 * Lets the user colour a line-art picture in Unity, either by flood-filling enclosed regions or by
 * painting freehand strokes, on stacked quad layers next to a child named Lines that shows the
 * picture itself. Start links the Back, Lines and optional Border children; in play mode it clones
 * Back into a transparent draw layer and a second fill buffer, and FillLayers seeds the layers
 * with the background colour plus the picture's outline pixels. Each frame Update clamps settings
 * and calls UpdateEditor or UpdateApplication; the latter reacts to changed settings, advances the
 * cross-fade between the two fill buffers, and turns mouse hits into Fill or Draw calls. Fill and
 * Draw edit CPU-side pixel arrays and upload them to layer textures, and GetTexture flattens the
 * layers into one image.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Start and Update also run in the editor, so both branch on Application.isPlaying; the draw layer
/// and second fill buffer exist only in play mode.
/// </summary>
[ExecuteInEditMode]
public class CPKPicture : MonoBehaviour
{
    /// <summary>
    /// FILL floods the clicked region of one colour with the brush colour; DRAW stamps the brush
    /// along the mouse path while the button is held.
    /// </summary>
    public enum CPKColouringType
    {
        FILL = 0,
        DRAW = 1
    }

	public Texture2D picture;							// Picture to colour in
	public CPKColouringType type = CPKColouringType.DRAW;					// Type of colouring - FILL or DRAW
	public Color backgroundColor = Color.white;			// Colour of the background (default white)
	public Color brushColor = Color.green;				// Colour of the brush (default green)
	public Color borderColor = Color.gray;				// Colout of the border (default gray)
	/// <summary>
	/// Update clamps this to 0..1 every frame.
	/// </summary>
	public float borderSize = 0.2f;						// Size of the border (default 20% of the picture size)
	/// <summary>
	/// Update clamps this to 1..250 every frame; below 3 DrawPoint stamps a plain square instead of
	/// the circular mask.
	/// </summary>
	public int brushSize = 4;							// Size of the brush for draw (default 4)
	public float fillSpeed = 0.5f;                      // Fill speed (default 0.5s)
	/// <summary>
	/// When true, FillLayers forces the RGB of every pixel of the lines texture to black, keeping
	/// its alpha.
	/// </summary>
	public bool setLines = true;						// Should we set all the lines back to black (default true)
	[HideInInspector]
	public bool matLoaded = false;						// Do we need to load a new material (used internally)

	/// <summary>
	/// Holds 1 or 2. With 1, fills are written into bb1 while bb2 is the buffer being faded out;
	/// SwapBackBuffer flips it.
	/// </summary>
	int					backBuffer = 1;					// Back Buffer
	/// <summary>
	/// Layer that mouse rays are tested against and that Fill uploads to: the hidden fill buffer in
	/// FILL mode, the draw layer in DRAW mode.
	/// </summary>
	GameObject			cLayer;							// Current Layer
	GameObject			back;							// Back Layer	
	GameObject			border;							// Border Layer
	GameObject			bb1;							// Back Buffer 1
	GameObject			bb2;							// Back Buffer 2
	GameObject			bd;								// BackDraw Layer
	GameObject			lines;							// Lines Caused by Silhouette

	/// <summary>
	/// Stored in texture pixel coordinates, not world units, since Draw saves it after converting.
	/// </summary>
	Vector2				previousPoint = Vector2.zero;	// Previous point for the Fill and Draw
	/// <summary>
	/// Update returns at once until Start has found both the Back and Lines children.
	/// </summary>
	bool				isValid = false;				// Valid structure
	bool				hasPrevious = false;			// Is there a prevois point?

	/// <summary>
	/// These backups are compared with the public fields each frame so that only an actual
	/// inspector change triggers a rebuild.
	/// </summary>
	Color				_backGroundColor = Color.white;                 // Backup Background Color
    int                 _brushSize = 4;                                 // Backup Brush Size
	Color				_brushColor = Color.white;                      // Backup Brush Color

    /// <summary>
    /// Row-major, texWidth pixels per row, matching GetPixels32 order; the flood fill reads and
    /// writes this array and uploads it whole.
    /// </summary>
    Color32[]			colors32Fill;           // Fill layer colors
    /// <summary>
    /// Unpainted pixels have alpha 0 so the fill layers show through the draw layer.
    /// </summary>
    Color32[]			colors32Draw;           // Draw layer colors
	/// <summary>
	/// Set from Fill's return value; while true, UpdateApplication calls Fill again with the
	/// pending stack instead of reading a new click.
	/// </summary>
	bool				isFilling = false;      // Is the paint bucket still going
    int					texWidth;               // Width of the texture
    int					texHeight;              // Height of the texture
    
    /// <summary>
    /// Last picture applied in play mode; a mismatch with picture makes UpdateApplication rebuild
    /// every layer.
    /// </summary>
    Texture2D			_picture = null;        // Texture backup
	/// <summary>
	/// Each read builds and returns a new Texture2D, so reading it per frame allocates a texture
	/// each time.
	/// </summary>
	public Texture2D	texture
    {
        get 
		{ 
			return GetTexture();
		}
    }

	/// <summary>
	/// LoadPicture clears this and UpdateApplication sets it again once the new picture has been
	/// applied.
	/// </summary>
	bool				_loaded = true;                      // Picture Loaded  flag
	public bool			loaded
    {
        get
        {
            return _loaded;
        }
    }
	CPKColouringType	_type = CPKColouringType.DRAW;          // Backup the type

	/// <summary>
	/// A different picture is only recorded here; the layers are rebuilt on the next
	/// UpdateApplication that sees picture differ from _picture. Passing the current picture just
	/// clears the colouring.
	/// </summary>
	public void LoadPicture(Texture2D newPicture)
	{
		//set the material, create a new material instance
		if (newPicture != picture)
		{
			picture = newPicture;
			_loaded = false;
		}
		else
			Clear();
	}

    //Clear out made changes
    public void Clear()
    {
        // Rebuilds every layer from the lines, discarding fills and strokes, then returns to
        // buffer 1 so the fill layer order matches backBuffer again.
        FillLayers();
		backBuffer = 1;
		SetBackBuffer();
    }

    //Clear only the Draw layer
    public void ClearDraw()
    {
        FillDraw();
    }

    //Clear only the fill layer
    public void ClearFill()
    {
        // Resets both fill buffers and colors32Fill to background plus lines but leaves backBuffer
        // and the draw layer unchanged.
        FillFill();
    }

    //Return a picture with the drawn, filled and lines included - can then save png or whatever is wanted
    Texture2D GetTexture()
    {
        // Reads bb1 only; after each completed swap both fill buffers hold the same pixels. Relies
        // on bd, so it works only in play mode.
        Texture2D top = bb1.GetComponent<MeshRenderer>().material.mainTexture as Texture2D;
        // Order matters: draw pixels with any alpha overwrite the fill, then line pixels with
        // alpha above 0.5 overwrite both, so outlines always stay on top.
        List<Color32> colors32 = AddLines(AddDraw(new List<Color32>(top.GetPixels32())), false);

        Texture2D texture = new Texture2D(top.width, top.height);
        texture.SetPixels32(colors32.ToArray());
        texture.Apply();
        return texture;
    }

    /// <summary>
    /// Replaces the shared materials of Back and Lines with copies, so the texture and colour
    /// changes made in the editor go to the copies rather than the material assets.
    /// </summary>
    void StartEditor()
    {
        if (!matLoaded)
        {
            back.GetComponent<MeshRenderer>().sharedMaterial = new Material(back.GetComponent<MeshRenderer>().sharedMaterial);
            lines.GetComponent<MeshRenderer>().sharedMaterial = new Material(lines.GetComponent<MeshRenderer>().sharedMaterial);
            matLoaded = true;
        }
    }

    //Swap the back buffer
    void SwapBackBuffer()
    {
        // Copies the just-filled buffer into the one that was faded out, so both hold the same
        // pixels before their roles flip. Example: with backBuffer 1, Fill wrote bb1 and bb2
        // faded; bb1 is copied into bb2 and backBuffer becomes 2.
        if (backBuffer == 1)        // 2 --> 1
        {
            Texture2D tex = bb2.GetComponent<MeshRenderer>().material.mainTexture as Texture2D;
            tex.SetPixels32((bb1.GetComponent<MeshRenderer>().material.mainTexture as Texture2D).GetPixels32());
            tex.Apply();
            backBuffer = 2;
        }
        else
        {
            Texture2D tex = bb1.GetComponent<MeshRenderer>().material.mainTexture as Texture2D;
            tex.SetPixels32((bb2.GetComponent<MeshRenderer>().material.mainTexture as Texture2D).GetPixels32());
            tex.Apply();
            backBuffer = 1;
        }
        SetBackBuffer();
    }

    //Set the colours on the backbuffer
    void SetBackBuffer()
    {
        // In FILL mode the buffer receiving fills gets offset 0.002 and the other 0.001, and both
        // alphas return to opaque after a fade. DRAW mode only redirects cLayer to the draw layer
        // and leaves the buffers as they are.
        switch (type)
        {
            case CPKColouringType.FILL:
				//Set display order and default order
	            bb2.active = true;
				if (backBuffer == 1)
				{
					bb2.transform.localPosition = new Vector3(0, 0, 0.001f);
					bb1.transform.localPosition = new Vector3(0, 0, 0.002f);

					bb2.GetComponent<MeshRenderer>().material.color = new Color(1, 1, 1, 1);
					bb1.GetComponent<MeshRenderer>().material.color = new Color(1, 1, 1, 1);

					cLayer = bb1;
				}
				else
				{
					bb1.transform.localPosition = new Vector3(0, 0, 0.001f);
					bb2.transform.localPosition = new Vector3(0, 0, 0.002f);

					bb1.GetComponent<MeshRenderer>().material.color = new Color(1, 1, 1, 1);
					bb2.GetComponent<MeshRenderer>().material.color = new Color(1, 1, 1, 1);

					cLayer = bb2;
				}
                break;
            case CPKColouringType.DRAW:
                cLayer = bd;
                break;
        }
    }

	//Define the brush size
	List<Color> fill	= new List<Color>();
	/// <summary>
	/// Builds a brushSize by brushSize mask holding brushColor inside a circle of radius
	/// brushSize/2 and Color.clear elsewhere, indexed row times brushSize plus column. Example,
	/// brushSize 4, h 2: column 1 gets rows 1..2 (yRange 1), column 2 rows 0..3 (yRange 2), column
	/// 3 rows 1..2, and column 0 stays clear. For odd sizes such as 5, h is 2, so the last row and
	/// column stay clear.
	/// </summary>
	void FillSize()
	{
		int h = brushSize / 2;
		int o = h;
		int new_y = h;
		int new_x = h;
		double center_x = new_x;
		double center_y = new_y;

		fill.Clear();
		for (int i = 0; i < brushSize * brushSize; i++) { fill.Add(Color.clear); }

		for (double i = center_x - h; i < center_x + h; i++)
		{
			int yRange = (int)Mathf.Sqrt((float)(h * h - (i - center_x) * (i - center_x)));
			for (double j = center_y - yRange; j < center_y + yRange; j++)
			{
				fill[(int)((j - center_y + o) * brushSize + (i - center_x + h))] = brushColor;
			}
		}
		// Recording the values used lets UpdateApplication rebuild the mask only when size or
		// colour change.
		_brushSize = brushSize;
		_brushColor = brushColor;
	}

    //Reset the lines colour
    void SetLines()
    {
        // Keeps each pixel's alpha but sets its RGB to black, so opaque outline pixels become
        // exactly (0,0,0,255), the colour Fill refuses to start on.
        Texture2D tex = lines.GetComponent<MeshRenderer>().sharedMaterial.mainTexture as Texture2D;

        Color[] linesColors = tex.GetPixels();
        for (int i = 0; i < linesColors.Length; i++) { linesColors[i] = new Color(0, 0, 0, linesColors[i].a); }
        tex.SetPixels(linesColors);
        tex.Apply();
    }

    //Add the lines to the colours mask
    List<Color32> AddLines(List<Color32> colors32, bool clear)
    {
        // With clear set, builds a new list with one background entry per pixel, replaced by the
        // line pixel where its alpha exceeds 0.5; without it, only overwrites entries of an
        // existing list of the same size. Indexing uses texWidth, which holds because FillLayers
        // sizes bb1 from the picture.
        Texture2D tex = lines.GetComponent<MeshRenderer>().sharedMaterial.mainTexture as Texture2D;
        Color[] linesColors = tex.GetPixels();
        if (clear)
        {
            colors32.Clear();
        }

        for (int i = 0; i < tex.height; i++)
        {
            for (int j = 0; j < tex.width; j++)
            {
                if (clear)
                {
                    colors32.Add(backgroundColor);
                    // The 0.5 cutoff leaves faint antialiased edge pixels as background, so they
                    // belong to the fillable region.
                    if (linesColors[i * texWidth + j].a > 0.5f)
                    {
                        colors32[colors32.Count - 1] = linesColors[i * texWidth + j];
                    }
                }
                else
                {
                    if (linesColors[i * texWidth + j].a > 0.5f)
                    {
                        colors32[i * texWidth + j] = linesColors[i * texWidth + j];
                    }
                }
            }
        }

        return colors32;
    }

    //Add the draw layer to the colours mask
    List<Color32> AddDraw(List<Color32> colors32)
    {
        // Any alpha above 0 counts as painted; eraser stamps write alpha 0 and so leave the
        // underlying fill pixel.
        Texture2D tex = bd.GetComponent<MeshRenderer>().sharedMaterial.mainTexture as Texture2D;
        Color[] drawColors = tex.GetPixels();

        for (int i = 0; i < tex.height; i++)
        {
            for (int j = 0; j < tex.width; j++)
            {
                if (drawColors[i * texWidth + j].a > 0.0f)
                {
                    colors32[i * texWidth + j] = drawColors[i * texWidth + j];
                }
            }
        }

        return colors32;
    }

    //Fill with background color
    void FillDraw()
    {
        // Alpha 0 makes the whole draw layer transparent. The byte cast truncates, so a channel of
        // 0.5 becomes 127.
        Color32 col = new Color32((byte)(backgroundColor.r * 255.0f), (byte)(backgroundColor.g * 255.0f), (byte)(backgroundColor.b * 255.0f), 0);
        for (int i = 0; i < colors32Draw.Length; i++)
        {
            colors32Draw[i] = col;
        }
        (bd.GetComponent<MeshRenderer>().material.mainTexture as Texture2D).SetPixels32(colors32Draw);
        (bd.GetComponent<MeshRenderer>().material.mainTexture as Texture2D).Apply();
    }

    //Fill with background color
    void FillFill()
    {
        List<Color32> col = new List<Color32>();
        col = AddLines(col, true);

        colors32Fill = col.ToArray();
        (bb1.GetComponent<MeshRenderer>().material.mainTexture as Texture2D).SetPixels32(colors32Fill);
        (bb1.GetComponent<MeshRenderer>().material.mainTexture as Texture2D).Apply();

        (bb2.GetComponent<MeshRenderer>().material.mainTexture as Texture2D).SetPixels32(colors32Fill);
        (bb2.GetComponent<MeshRenderer>().material.mainTexture as Texture2D).Apply();
    }

    /// <summary>
    /// Creates a picture-sized texture for bb1 and, in play mode, new textures for the draw layer
    /// and bb2, then writes background plus lines into both fill buffers and resets the draw layer.
    /// Must run after Start has linked the children, and in play mode after bd and bb2 exist.
    /// </summary>
    void FillLayers()
    {
        //add the full picture to the layer and the fill and draft layers
        List<Color32> cols = new List<Color32>();

        //Main picture
        if (bb1 == null) {bb1 = back;}
        bb1.GetComponent<MeshRenderer>().sharedMaterial.mainTexture = new Texture2D(picture.width, picture.height);
        Texture2D tex = bb1.GetComponent<MeshRenderer>().sharedMaterial.mainTexture as Texture2D;
        // Every index calculation in the class uses these dimensions, so all layer textures must
        // match this size.
        texWidth = tex.width;
        texHeight = tex.height;

        //Required twice for buffering
        Texture2D tex2 = null;

        // Draw layer
        if (Application.isPlaying)
        {
            if (bd.GetComponent<MeshRenderer>().material.mainTexture != null)
                DestroyImmediate(bd.GetComponent<MeshRenderer>().material.mainTexture);
            bd.GetComponent<MeshRenderer>().sharedMaterial.mainTexture = new Texture2D(picture.width, picture.height);
            // Taking the pixels of the new texture only gives an array of the right length;
            // FillDraw overwrites every entry next.
            colors32Draw = (bd.GetComponent<MeshRenderer>().material.mainTexture as Texture2D).GetPixels32();
            FillDraw();

			// Fill Layer
			if (bb2.GetComponent<MeshRenderer>().material.mainTexture != null)
				DestroyImmediate(bb2.GetComponent<MeshRenderer>().material.mainTexture);
            bb2.GetComponent<MeshRenderer>().sharedMaterial.mainTexture = new Texture2D(picture.width, picture.height);
            tex2 = bb2.GetComponent<MeshRenderer>().sharedMaterial.mainTexture as Texture2D;
        }

        //Create buffers for the silhouette
        //Add the silhouette picture
        if (setLines)
            SetLines();
        // SetLines must run before this so the copied line pixels are already black.
        cols = AddLines(cols, true);

        //Save buffers
        colors32Fill = cols.ToArray();
        tex.SetPixels32(colors32Fill);
        tex.Apply();
        if (Application.isPlaying)
        {
            if (tex2 != null)
            {
                tex2.SetPixels32(colors32Fill);
                tex2.Apply();
            }
        }

        //Fill the mask
        _backGroundColor = backgroundColor;
        FillSize();
    }

    //Update from the editor - needed to swap the picture on the material
    void UpdateEditor()
    {
        // Runs when the inspector's picture differs from the texture on Lines: the picture is put
        // on Lines and every layer rebuilt. A null picture is ignored.
        if ((lines.GetComponent<MeshRenderer>().sharedMaterial.mainTexture != picture) && (picture != null))
        {
            lines.GetComponent<MeshRenderer>().sharedMaterial.mainTexture = picture;
            back.GetComponent<MeshRenderer>().sharedMaterial.mainTexture = new Texture2D(picture.width, picture.height);

            FillLayers();
            _backGroundColor = backgroundColor;
        }

        //Fill the empty border with background
        if (backgroundColor != _backGroundColor)
        {
            FillLayers();
        }
    }

    /// <summary>
    /// Looks up children by the exact names Back, Lines and Border; Border is optional and Update
    /// keeps looking for it later.
    /// </summary>
    void Start()
    {
        //links to children
		Transform cpo = gameObject.transform.Find("Back");
		if (cpo != null) {back = cpo.gameObject;}
		cpo = gameObject.transform.Find("Lines");
		if (cpo != null) {lines = cpo.gameObject;}
		cpo = gameObject.transform.Find("Border");
		if (cpo != null) {border = cpo.gameObject;}

        if ((back == null)                              ||
            (lines == null))
        {
            isValid = false;
            Debug.LogError("Colouring Picture [" + this.name + "] has an invalid structure!");
            return;
        }
        _type = type;
        _picture = picture;
        isValid = true;
        // The first fill buffer is the Back child itself, not a copy.
        bb1 = back;

        //In editor configure layers
        if (!Application.isPlaying)
        {
            StartEditor();
        }
        else //play mode configure layers
        {
            // Runs before the Instantiate calls, so bd and bb2 are cloned from Back with its
            // replaced quad.
            NewMesh(back);
            bd = Instantiate(back);
            bd.transform.parent = bb1.transform.parent;
            bd.transform.localScale = bb1.transform.localScale;
            // Clearing the texture reference copied from Back keeps FillLayers from destroying a
            // texture Back may still use; FillLayers then gives this layer its own texture.
            bd.GetComponent<MeshRenderer>().material.mainTexture = null;
            bd.GetComponent<MeshRenderer>().material.color = new Color(1, 1, 1, 1);
            // Smallest z offset of the layers, below the fill buffers at 0.001 and 0.002.
            bd.transform.localPosition = new Vector3(0, 0, 0.0005f);
            bd.name = "Draw Layer";

            bb2 = Instantiate(back);
            bb2.transform.parent = bb1.transform.parent;
            bb2.GetComponent<MeshRenderer>().material.mainTexture = null;
            bb2.transform.localScale = bb1.transform.localScale;
            bb2.GetComponent<MeshRenderer>().material.color = new Color(1, 1, 1, 1);
            bb2.transform.localPosition = new Vector3(0, 0, 0.002f);
            bb2.name = "Fill Layer 2";

            bb1.name = "Fill Layer 1";

            // FillLayers needs bd and bb2 to exist, and SetBackBuffer then sets their order and
            // cLayer for the current type.
            FillLayers();
			SetBackBuffer();

            NewMesh(lines);
        }
    }

    //Destroy Old Resources
    void OnDestroy()
    {
        // Only in the editor, where StartEditor cloned the Back and Lines materials; destroys
        // those copies and Back's texture.
        if (!Application.isPlaying)
        {
			//Destroy Targets
			if (back != null)
			{
				if (back.GetComponent<MeshRenderer>().sharedMaterial.mainTexture != null)
					DestroyImmediate(back.GetComponent<MeshRenderer>().sharedMaterial.mainTexture);
				DestroyImmediate(back.GetComponent<MeshRenderer>().sharedMaterial);
			}
            if (lines != null)
                DestroyImmediate(lines.GetComponent<MeshRenderer>().sharedMaterial);
        }
    }

    /// <summary>
    /// Replaces the object's mesh with a unit quad centred on its origin, vertices top-left,
    /// top-right, bottom-right, bottom-left. The UVs run u from 1 at the left to 0 at the right and
    /// v from 0 at the top to 1 at the bottom, so the texture is turned 180 degrees on the quad
    /// relative to its local axes.
    /// </summary>
    Mesh NewMesh(GameObject g)
    {
        MeshFilter meshFilter = g.GetComponent<MeshFilter>();
        Vector2 size = new Vector2(1.0f, 1.0f);
        Mesh m = new Mesh();
        m.vertices = new[] {
            new Vector3(size.x/2.0f * -1.0f, size.y/2.0f, 0.0f),
            new Vector3(size.x/2.0f, size.y/2.0f, 0.0f),
            new Vector3(size.x/2.0f, size.y/2.0f * -1.0f, 0.0f),
            new Vector3(size.x/2.0f * -1.0f, size.y/2.0f * -1.0f, 0.0f)
        };
        m.triangles = new[] { 0, 1, 2, 2, 3, 0 };
        Vector2[] uvs = new Vector2[4];
        uvs[0] = new Vector2(1, 0);
        uvs[1] = new Vector2(0, 0);
        uvs[2] = new Vector2(0, 1);
        uvs[3] = new Vector2(1, 1);
        m.uv = uvs;
        m.RecalculateBounds();
        m.RecalculateNormals();
        meshFilter.mesh = m;
        return m;
    }

    /// <summary>
    /// Get the color from the points - inverts the y (flip vertically)
    /// </summary>
    /// <param name="point"></param>
    /// <returns></returns>
    Color32 GetColor(Vector2 point)
    {
        // Pixels outside the texture report bColor; since Fill never starts on a pixel already
        // equal to bColor, off-image neighbours are never pushed and the fill stays within bounds.
        int x = (int)point.x;
        int y = (int)point.y;
        if (((x >= 0) && (x < texWidth)) &&
            ((y >= 0) && (y < texHeight)))
            return colors32Fill[y * texWidth + x];
        else
            return bColor;
    }

    /// <summary>
    /// Used as a last-in first-out list instead of recursion; a pixel can be pushed twice before it
    /// is painted, which only repeats work.
    /// </summary>
    List<Vector2>	stack		= new List<Vector2>();		// Stack for recursion
    Color32			org;                                    // Original color
    Color32			bColor;                                 // Brush color
	/// <summary>
	/// Set at the top of Fill, before its early return, so a click that changes no pixel still runs
	/// one fade and swap.
	/// </summary>
	bool			inFill	= false;						// Fill transition running
	/// <summary>
	/// Seconds elapsed in the current fade, capped at fillSpeed.
	/// </summary>
	float			fillTime = 0.0f;                        // Fill timer

	/// <summary>
	/// Fill adjacent pixels that are the same as the central one (Included as a typical paint bucket utility
	/// </summary>
	/// <returns></returns>
    bool Fill()
    {
        // Continues with whatever is still on the stack, keeping the org and target from the
        // previous call.
        return Fill(false, Vector2.zero);
    }

    /// <summary>
    /// Fill adjacent pixels that are the same as the central one (Included as a typical paint bucket utility
    /// </summary>
    /// <param name="point"></param>
    /// <returns></returns>
    bool Fill(Vector2 point)
    {
        return Fill(true, point);
    }

    /// <summary>
    /// Fill adjacent pixels that are the same as the central one (Included as a typical paint bucket utility
    /// </summary>
    /// <param name="newFill"></param>
    /// <param name="point"></param>
    /// <returns></returns>
    bool Fill(bool newFill, Vector2 point)
    {
		inFill = true;
        Vector2 pointer = Vector2.zero;

        // Each channel is scaled to 0..255 and truncated, so the comparisons below use the same
        // byte values as the stored pixels.
        bColor = new Color32((byte)(255.0f * brushColor.r), (byte)(255.0f * brushColor.g), (byte)(255.0f * brushColor.b), (byte)(255.0f * brushColor.a));
        if (newFill)
        {
            //Convert point
            int x = (int)((point.x / transform.localScale.x) * texWidth);
            int y = (int)((point.y / transform.localScale.y) * texHeight);
            point = new Vector2(x, y);

            //Store Org
            org = colors32Fill[((int)point.y * texWidth) + ((int)point.x)];
            // Color32 equality compares all four channels, so the click is rejected only on the
            // exact brush colour or opaque black, which SetLines makes every solid outline pixel.
            if (org.Equals(bColor) || org.Equals(new Color32(0,0,0,255)))
            {
                return false;
            }

            stack.Add(point);
        }

        while (stack.Count > 0)
        {
            pointer = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);

            // Painting on pop, with the neighbour tests below against the original colour, is what
            // ends the loop: a painted pixel no longer matches org and is not pushed again.
            colors32Fill[((int)pointer.y * texWidth) + ((int)pointer.x)] = bColor;
            Vector2 fPointer = pointer + new Vector2(1, 0);
            if (GetColor(fPointer).Equals(org))
            {
                stack.Add(fPointer);
            }
            fPointer = pointer + new Vector2(-1, 0);
            if (GetColor(fPointer).Equals(org))
            {
                stack.Add(fPointer);
            }
            fPointer = pointer + new Vector2(0, 1);
            if (GetColor(fPointer).Equals(org))
            {
                stack.Add(fPointer);
            }
            fPointer = pointer + new Vector2(0, -1);
            if (GetColor(fPointer).Equals(org))
            {
                stack.Add(fPointer);
            }
        }
        // Uploads into the buffer that is hidden during the fade, so UpdateApplication's fade of
        // the other buffer reveals the filled result.
        Texture2D tex = cLayer.GetComponent<MeshRenderer>().material.mainTexture as Texture2D;
        tex.SetPixels32(colors32Fill);
        tex.Apply();

        return false;
    }

	/// <summary>
	/// Writes only into colors32Draw; the caller uploads it. Pixels outside the texture are
	/// skipped.
	/// </summary>
	void DrawPoint(Vector2 point)
	{
		//Draw point
		int x = (int)point.x;
		int y = (int)point.y;
		int r = brushSize / 2;
		int k = 0;
		int l = 0;

		//basic circle
		if (brushSize < 3)
		{
			// Small brushes paint a square extending brushSize pixels to the right and up from the
			// point, not centred on it.
			for (int j = x; j < x + brushSize; j++)
			{
				for (int i = y; i < y + brushSize; i++)
				{
					if (((j >= 0) && (j < texWidth)) &&
						((i >= 0) && (i < texHeight)))
					{
						colors32Draw[i * texWidth + j] = brushColor;
					}
				}
			}
		}
		else
		{
			//better circle (reads from bitmap)
			for (int j = x - r; j <= x + r; j++)
			{
				l = 0;
				for (int i = y - r; i <= y + r; i++)
				{
					if (((j >= 0) && (j < texWidth)) &&
						((i >= 0) && (i < texHeight)))
					{
						if (brushColor.Equals(fill[l * brushSize + k]))
						{
							// Painting with the background colour erases: alpha 0 lets the fill
							// layers show through again.
							if (brushColor != backgroundColor)
							{
								colors32Draw[i * texWidth + j] = brushColor;
							}
							else
							{
								colors32Draw[i * texWidth + j] = new Color32((byte)(backgroundColor.r * 255.0f), (byte)(backgroundColor.g * 255.0f), (byte)(backgroundColor.b * 255.0f), 0);
							}
						}
					}
					// Advancing the mask indices outside the bounds check keeps the mask aligned
					// when the brush overlaps the texture edge.
					l++;
					if (l == brushSize) { break; }
				}
				k++;
				if (k == brushSize) { break;}
			}
		}
	}

    /// <summary>
    /// Draw
    /// </summary>
    /// <param name="point"></param>
    /// <returns></returns>
    void Draw(Vector2 point)
    {
        //Point comes from the collider so convert it to the texture points
        int x = (int)((point.x / transform.localScale.x) * texWidth);
        int y = (int)((point.y / transform.localScale.y) * texHeight);
        point = new Vector2(x, y);

        if (hasPrevious)
        {
            int x0 = (int)previousPoint.x;
            int y0 = (int)previousPoint.y;
            int dx = (int)Mathf.Abs(point.x - x0);
            int dy = (int)Mathf.Abs(point.y - y0);
            int sx = -1;
            if (x0 < point.x)
                sx = 1;
            int sy = -1;
            if (y0 < point.y)
                sy = 1;

            // Large brushes step several pixels at a time, e.g. brushSize 50 steps 5 pixels, so
            // fewer stamps are made per line.
            if (brushSize > 40)
            {
                sx = sx * (brushSize / 10);
                sy = sy * (brushSize / 10);
            }

            int err = dx - dy;

            while (true)
            {
                DrawPoint(new Vector2(x0, y0));

                if ((x0 == (int)point.x) && (y0 == (int)point.y))
                    break;

                int e2 = 2 * err;
                if (e2 > -dy)
                {
                    err = err - dy;
                    x0 = x0 + sx;
                    // With multi-pixel steps a coordinate can pass the end point; pinning it there
                    // lets the exact-equality exit test still match.
                    if ((sx > 0 && x0 > (int)point.x) || (sx < 0 && x0 < (int)point.x))
                        x0 = (int)point.x;
                }

                if (e2 < dx)
                {
                    err = err + dx;
                    y0 = y0 + sy;
                    if ((sy > 0 && y0 > (int)point.y) || (sy < 0 && y0 < (int)point.y))
                        y0 = (int)point.y;
                }

            }
        }
        else
        {
            DrawPoint(point);
        }
        // The whole array is uploaded once per call, after all the stamps.
        Texture2D tex = bd.GetComponent<MeshRenderer>().material.mainTexture as Texture2D;
        tex.SetPixels32(colors32Draw);
        tex.Apply();

        hasPrevious = true;
        previousPoint = point;
    }

    //Main update from the application
    void UpdateApplication()
    {
        //Fill the empty border with background - loss of transparency
        if (backgroundColor != _backGroundColor)
        {
            // A new background rebuilds everything, so fills and strokes are lost.
            Clear();
        }
		if ((brushSize != _brushSize) || (_brushColor != brushColor))
		{
			FillSize();
		}
        if (_type != type)
        {
            // Both modes start from buffer 1 with the layer order SetBackBuffer sets.
            backBuffer = 1;
            SetBackBuffer();
            _type = type;
        }
        // Applies the picture set by LoadPicture or in the inspector and rebuilds every layer from
        // its outlines.
        if (picture != _picture)
        {
            lines.GetComponent<MeshRenderer>().sharedMaterial.mainTexture = picture;

            if (back.GetComponent<MeshRenderer>().sharedMaterial.mainTexture != null)
                DestroyImmediate(back.GetComponent<MeshRenderer>().sharedMaterial.mainTexture);
            back.GetComponent<MeshRenderer>().sharedMaterial.mainTexture = new Texture2D(picture.width, picture.height);
            Clear();

            _picture = picture;
            _loaded = true;
        }

		// Swap Back buffer when filling
		if (inFill)
		{
			fillTime += Time.deltaTime;

			if (fillTime >= fillSpeed)
			{
				// Clamping to fillSpeed makes the last frame's alpha exactly 0 before the swap.
				fillTime = fillSpeed;
				inFill = false;
			}

			// Alpha falls linearly from 1 to 0 over fillSpeed seconds; e.g. with fillSpeed 0.5,
			// after 0.25 s the faded buffer is at alpha 0.5.
			Color col = new Color(1, 1, 1, 1.0f - (fillTime / fillSpeed));

			if (backBuffer == 1)
			{
				bb2.GetComponent<MeshRenderer>().material.color = col;
			}
			else
			{
				bb1.GetComponent<MeshRenderer>().material.color = col;
			}

			if (!inFill)
			{
				// Only once the fade is complete are the buffers copied and their order flipped.
				SwapBackBuffer();
				fillTime = 0.0f;
			}
		}

		switch (type)
        {
            case CPKColouringType.FILL:

				// Clicks are ignored while fading so no new fill is written into a buffer during
				// the transition.
				if (inFill) { break; }

                if (isFilling)
                {
                    isFilling = Fill();
                }
                else
                {
                    // Detect mouse click: Fill
                    if (Input.GetMouseButtonDown(0))
                    {
                        RaycastHit hit;
                        if (cLayer.GetComponent<Collider>().Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity))
                        {
                            // For an unrotated object whose quad spans its localScale, this gives
                            // the hit's offset from the lower-left corner, 0..scale on each axis,
                            // which Fill scales to pixels.
                            isFilling = Fill(hit.point - transform.position + transform.localScale / 2.0f);
                        }
                    }

                }
                break;
            case CPKColouringType.DRAW:
                // Detect mouse down
                if (Input.GetMouseButton(0))
                {
                    RaycastHit hit;
                    // Called every frame the button is held, each call joining to the previous
                    // point.
                    if (cLayer.GetComponent<Collider>().Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity))
                    {
                        Draw(hit.point - transform.position + transform.localScale / 2.0f);
                    }
                }

                // Detect mouse up
                else if (Input.GetMouseButtonUp(0))
                {
                    // Releasing ends the stroke so the next press starts a new line instead of
                    // joining the last point.
                    hasPrevious = false;
                }

                break;
        }
    }

    /// <summary>
    /// Main Update
    /// </summary>
    void Update()
    {
        if (!isValid) { return; }

        //Bounds checking
        if (brushSize < 1) { brushSize = 1; }
        if (brushSize > 250) { brushSize = 250; }
        if (borderSize < 0.0f) { borderSize = 0.0f; }
        if (borderSize > 1.0f) { borderSize = 1.0f; }

        //Check for Border link
        if (border == null)
        {
			Transform cpo = gameObject.transform.Find("Border");
			if (cpo != null) {border = cpo.gameObject;}
        }
        if (border != null)
        {
            border.GetComponent<MeshRenderer>().sharedMaterial.color = borderColor;
            // Scale is 1 plus borderSize on x and y, so 0.2 gives 1.2. Setting the colour on
            // sharedMaterial changes it for every renderer using that material.
            border.transform.localScale = new Vector3(1.0f + borderSize, 1.0f + borderSize, 0.001f);
        }

        if (!Application.isPlaying)
        {
            UpdateEditor();
        }
        else
        {
            UpdateApplication();
        }

    }
}
