/*
 * Drives the tool menu of a painting screen. Button handlers slide a main menu and per-tool
 * submenus in and out with iTween, keep an on-screen indicator of the active tool, and forward
 * each choice to the Painter object through SendMessage. Every show and hide coroutine does all
 * its work before its first yield, so StartCoroutine runs it at once, and a handler's hideALL
 * finishes before the show that follows it starts. The visible flags, lastTool and the static
 * puntaFina carry state between handlers. UpdateTile separately turns incoming textures into
 * sprites on the draw tiles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using tk2dRuntime;
using tk2dRuntime.TileMap;

public class ControllerPaintMenu : MonoBehaviour  {

    //los sprites ocultos y el boton...
    public GameObject Painter;
    public GameObject go_Menu;
    public GameObject go_RotuMenu;
    public GameObject go_PencilMenu;
    public GameObject go_WaxMenu;
    public GameObject go_StickerMenu;
    public GameObject stickersScroll;
    public GameObject backgroundsScroll;
    public GameObject go_BgMenu;
    public GameObject go_EraserMenu;
    /// <summary>
    /// Parent of the tool indicator; its children ActiveRotu, ActiveEraser, ActivePencil, ActiveWax
    /// and Lapiz are looked up by name, and a missing child makes the Find result null and the
    /// following call throw.
    /// </summary>
    public GameObject go_ActiveTool;
    public GameObject snapButton;
    /// <summary>
    /// Must hold at least NUMTILES entries, since Start and UpdateTile index it without a bounds
    /// check.
    /// </summary>
    public tk2dSprite[] drawTiles;

    private Camera viewCamera;


    public GameObject SheetController;
    private ViewerController VC;

    /// <summary>
    /// Each flag makes its show coroutine act only while false and its hide coroutine act only
    /// while true, so repeated calls do not re-run tweens or SendMessage calls.
    /// </summary>
    private bool visibleRotu;
    private bool visiblePencils;
    private bool visibleWaxs;
    private bool visibleSticker;
    private bool visibleBg;
    private bool visibleEraser;
    private bool visibleMenu;
    //para recordar el ultimo tipo de pincel seleccionado
    private int lastTool; //none = 0, brush = 1, pencil = 2, wax = 3

    /// <summary>
    /// Duration in seconds of every tween here and of the pause in moveUpMenu; takeSnapShot sets it
    /// to 0, after which moves finish at once unless it is set again.
    /// </summary>
    public float Menu_speed;
    /// <summary>
    /// Sizes spriteDataArray and bounds the tile loops; with 1, the only valid tile index for
    /// UpdateTile is 0.
    /// </summary>
    private int NUMTILES = 1;

    //atributos de punta
    static bool puntaFina = true;

    //para el sticker
    tk2dSpriteCollectionData spriteData;
    tk2dSpriteCollectionData spriteData2;
    tk2dSpriteCollectionData [] spriteDataArray;

    void Awake(){
      // Allocated in Awake so the array exists before Start, Click_Clear or any UpdateTile call
      // touches it.
      spriteDataArray= new tk2dSpriteCollectionData[NUMTILES];
    }

    // Use this for initialization
    void Start () {
      visibleMenu = false;
      visibleBg = false;
      visibleEraser = false;
      visibleRotu = false;
      visibleSticker = false;
    // SheetController is optional; without it VC simply stays null.
    if (SheetController) {
      VC = SheetController.GetComponent<ViewerController>();
    }
    float width = 1.0f;
    float height = 1.0f;


    for(int i= 0; i < NUMTILES; ++i) {
      // Assumes drawTiles has at least NUMTILES entries; otherwise this index throws before the
      // collider is added.
      Debug.Log(Screen.height + " POSICION TILE " + (i+1)+ ": " + drawTiles [i].transform.position);

      // A BoxCollider gives each tile a hit area for Unity's collider-based input; its z extent is
      // widened to 0.2 so the otherwise flat box has depth.
      BoxCollider c = drawTiles [i].gameObject.AddComponent<BoxCollider> ();
      Vector3 extent = c.extents;
      extent.z = 0.2f;
      c.extents = extent;

      // Resets every tile to unit scale (1, 1, 1).
      drawTiles [i].scale = new Vector3 (width, height, 1.0f);
    }
    // The camera comes from the tk2dCamera singleton; when it is missing only a log line is
    // written and setup continues.
    viewCamera = tk2dCamera.Instance.GetComponent<Camera>();
    if (viewCamera == null) {
      Debug.Log( "No hay camara.");
    }

    //aqui hacemos magia para que e seteen lo huevos de la plataforma
    Debug.Log("**************************************** current Platform " + tk2dSystem.CurrentPlatform);

    // On the "2x" platform the Painter is told to switch to its 2x setup, and Start returns there.
    if (tk2dSystem.CurrentPlatform == "2x") {
      //estamos en ipad 2
      Debug.Log("llamamos al setPlatform");
      Painter.SendMessage ("setPlatform2x");
      return;
    }

    }

    public void Click_btnRotu(){
      // Every submenu is closed first and this one opened after. If the rotulador menu was already
      // open, hideRotus clears its flag and tweens it down, then showRotus sets the flag again and
      // tweens it back up.
      StartCoroutine(hideALL());
      StartCoroutine(showRotus());
    }

    public void Click_btnPencil(){
      StartCoroutine(hideALL());
      StartCoroutine(showPencils());
    }

    public void Click_btnWax(){
      StartCoroutine(hideALL());
      StartCoroutine(showWaxs());
    }

    public void Click_btnEraser(){
      StartCoroutine(hideALL());
      StartCoroutine(showErasers());
    }

    public void Click_btnSticker(){
      // Stickers and backgrounds have no submenu for moveUpMenu to reopen, so the remembered tool
      // is cleared.
      lastTool = 0;
      StartCoroutine(hideALL());
      StartCoroutine(showStickers());
    }

    public void Click_btnBg(){
      lastTool = 0;
      StartCoroutine(hideALL());
      StartCoroutine(showBg());
    }

    public void Click_activeTool(){
      // The indicator is hidden while the menu is up; hideMenu makes it active again.
      go_ActiveTool.SetActive(false);
      showMenu();
    }

    /// <summary>
    /// Turns off the four coloured-tool indicators so that exactly one can be switched on
    /// afterwards.
    /// </summary>
    public void hideAllActiveTools(){
      Debug.Log("Hide all active tool");
      go_ActiveTool.transform.Find("ActiveRotu").gameObject.SetActive(false);
      go_ActiveTool.transform.Find("ActiveEraser").gameObject.SetActive(false);
      go_ActiveTool.transform.Find("ActivePencil").gameObject.SetActive(false);
      go_ActiveTool.transform.Find("ActiveWax").gameObject.SetActive(false);
    }

    public void Click_BigEraser(){
      // The eraser is not a submenu moveUpMenu reopens, so lastTool becomes 0 and the eraser
      // indicator is shown before the menus close.
      lastTool = 0;
      hideAllActiveTools();
      go_ActiveTool.transform.Find("ActiveEraser").gameObject.SetActive(true);
      go_ActiveTool.SetActive(true);
      StartCoroutine(hideALL());
      StartCoroutine(hideMenu());
      Painter.SendMessage("SelectBigEraser");
    }

    public void Click_SmallEraser(){
      lastTool = 0;
      hideAllActiveTools();
      go_ActiveTool.transform.Find("ActiveEraser").gameObject.SetActive(true);
      go_ActiveTool.SetActive(true);
      StartCoroutine(hideALL());
      StartCoroutine(hideMenu());
      Painter.SendMessage("SelectSmallEraser");
    }

    public void Click_Clear(){
      // Nulling the cached sprite collections makes the next UpdateTile for each tile build a
      // fresh collection instead of swapping the texture on the old one.
      lastTool = 0;
      for(int i=0; i< NUMTILES; ++i)
      {
        spriteDataArray[i]=null;
      }
      hideAllActiveTools();
      // After clearing, the brush indicator is shown and the Painter is put back on the brush
      // before its background is reset.
      go_ActiveTool.transform.Find("ActiveRotu").gameObject.SetActive(true);
      go_ActiveTool.SetActive(true);
      StartCoroutine(hideALL());
      StartCoroutine(hideMenu());
      Painter.SendMessage("SelectBrush");
      Painter.SendMessage("ResetBackground");
    }

    public void showMenu(){
      // Painting is disabled while the menu is open; a later selection or hideMenu re-enables
      // drawing.
      Painter.SendMessage("SelectNone");
      StartCoroutine(moveUpMenu());
    }

    /// <summary>
    /// Expects paramsArray[0] to be a boxed int tile index and paramsArray[1] a Texture2D; other
    /// types make the casts throw InvalidCastException. The first call for a tile builds a sprite
    /// collection from the whole texture, anchored at (0, 0), with a premultiplied-alpha material.
    /// Later calls only replace that material's texture.
    /// </summary>
    public void UpdateTile(object[] paramsArray)
    {
      int numtile = (int)paramsArray [0];
      Texture2D texture = (Texture2D)paramsArray [1];

      tk2dSpriteCollectionSize scSize   = tk2dSpriteCollectionSize.ForTk2dCamera();
      Debug.Log("UPDATE TILE" + numtile);
      // Example: the first UpdateTile(0, tex) finds null and builds the collection; a second
      // UpdateTile(0, tex2) takes the else branch and reuses the same collection and material.
      if (spriteDataArray[numtile] == null)
      {
        spriteDataArray[numtile] = SpriteCollectionGenerator.CreateFromTexture(texture, scSize, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
        spriteDataArray[numtile].premultipliedAlpha = true;
        spriteDataArray[numtile].material = new Material(Shader.Find("tk2d/PremulVertexColor"));
        // The generated collection's material list must point at the same material so sprites
        // drawn from it render with the premultiplied shader.
        spriteDataArray[numtile].materials[0] = spriteDataArray[numtile].material;

      }
      else
      {
        spriteDataArray[numtile].material.mainTexture = texture;
      }

      // Sprite 0 is the single sprite made from the full texture rectangle.
      drawTiles [numtile].SetSprite(spriteDataArray[numtile],0);

    }


    /// <summary>
    /// Slides the main menu to y 0 and the snapshot button to y 688 only if the menu is not already
    /// up. It then waits Menu_speed seconds so the menu is in place before reopening the submenu of
    /// the last coloured tool: 1 rotulador, 2 pencil, 3 wax. Example: after selectWaxColor sets
    /// lastTool to 3, opening the menu brings the wax submenu back up.
    /// </summary>
    IEnumerator moveUpMenu(){
      if (!visibleMenu)
      {
        visibleMenu = true;
        iTween.MoveTo(go_Menu, iTween.Hash("y", 0, "time",Menu_speed));
        iTween.MoveTo(snapButton, iTween.Hash("y", 688, "time",Menu_speed));

      }
      yield return new WaitForSeconds (Menu_speed);
      switch (lastTool){
        case 0: //none
            break;
        case 1:
            StartCoroutine(showRotus());
            break;
        case 2:
            StartCoroutine(showPencils());
            break;
        case 3:
            StartCoroutine(showWaxs());
            break;
      }
      yield return null;
    }

    /// <summary>
    /// Public so other components can start it. It moves the menu to y -200 and the snapshot button
    /// to y 800, tells the Painter to show drawing, and re-shows the tool indicator.
    /// </summary>
    public IEnumerator hideMenu(){

      if (visibleMenu)
      {
        visibleMenu = false;
        Painter.SendMessage("ShowDraw");
        iTween.MoveTo(go_Menu, iTween.Hash("y", -200, "time",Menu_speed));
        iTween.MoveTo(snapButton, iTween.Hash("y", 800, "time",Menu_speed));
          go_ActiveTool.SetActive(true);
      }

        yield return null;
    }

    /// <summary>
    /// Marks the rotulador option as selected by swapping its sel and back children, raises the
    /// submenu to y 230 and tints both tip swatches with the colour stored on the ActiveRotu
    /// indicator.
    /// </summary>
    IEnumerator showRotus(){
      if (!visibleRotu)
      {
        visibleRotu = true;
        Transform optn = go_Menu.transform.Find("option_rotu");
        Transform opt1 = optn.Find("sel");
        Transform opt2 = optn.Find("back");

        opt1.gameObject.SetActive(true);
        opt2.gameObject.SetActive(false);
        iTween.MoveTo(go_RotuMenu, iTween.Hash("y", 230, "time",Menu_speed));

        //ponemos los colores en las puntas
        tk2dSprite r1 = go_RotuMenu.transform.Find("punta_fina").Find("color").GetComponent<tk2dSprite>();
        tk2dSprite r2 = go_RotuMenu.transform.Find("punta_gorda").Find("color").GetComponent<tk2dSprite>();
        tk2dSprite tool = go_ActiveTool.transform.Find("ActiveRotu").GetComponent<tk2dSprite>();
        r1.color = tool.color;
        r2.color = tool.color;

        //ponemos las puntas seleccionadas como corresponden
        if (puntaFina){

          // puntaFina decides which tip button gets the "_sel" sprite. It is static and shared by
          // the rotulador, pencil and wax menus, so a tip chosen in one menu shows as selected in
          // the next menu opened.
          tk2dSprite p1 = go_RotuMenu.transform.Find("punta_fina").GetComponent<tk2dSprite>();
          p1.spriteId = p1.GetSpriteIdByName("pi_btn_menor_bg_sel");
          tk2dSprite p2 = go_RotuMenu.transform.Find("punta_gorda").GetComponent<tk2dSprite>();
          p2.spriteId = p2.GetSpriteIdByName("pi_btn_mayor_bg");
        }
        else
        {
          tk2dSprite p1 = go_RotuMenu.transform.Find("punta_gorda").GetComponent<tk2dSprite>();
          p1.spriteId = p1.GetSpriteIdByName("pi_btn_mayor_bg_sel");
          tk2dSprite p2 = go_RotuMenu.transform.Find("punta_fina").GetComponent<tk2dSprite>();
          p2.spriteId = p2.GetSpriteIdByName("pi_btn_menor_bg");
        }
    }
    yield return null;

    }

    /// <summary>
    /// Reverses showRotus: the option goes back to its unselected look and the submenu drops to y
    /// -100.
    /// </summary>
    IEnumerator hideRotus(){
      if (visibleRotu)
      {
        visibleRotu = false;
        Transform optn = go_Menu.transform.Find("option_rotu");
        Transform opt1 = optn.Find("sel");
        Transform opt2 = optn.Find("back");

        opt1.gameObject.SetActive(false);
        opt2.gameObject.SetActive(true);
        iTween.MoveTo(go_RotuMenu, iTween.Hash("y", -100, "time",Menu_speed));
  }
    yield return null;
    }

    /// <summary>
    /// Same steps as showRotus, applied to the pencil submenu and the ActivePencil indicator
    /// colour.
    /// </summary>
    IEnumerator showPencils(){
      if (!visiblePencils)
      {
        visiblePencils = true;
        Transform optn = go_Menu.transform.Find("option_pencil");
        Transform opt1 = optn.Find("sel");
        Transform opt2 = optn.Find("back");

        opt1.gameObject.SetActive(true);
        opt2.gameObject.SetActive(false);
        iTween.MoveTo(go_PencilMenu, iTween.Hash("y", 230, "time",Menu_speed));
        tk2dSprite r1 = go_PencilMenu.transform.Find("punta_fina").Find("color").GetComponent<tk2dSprite>();
        tk2dSprite r2 = go_PencilMenu.transform.Find("punta_gorda").Find("color").GetComponent<tk2dSprite>();

        tk2dSprite tool = go_ActiveTool.transform.Find("ActivePencil").GetComponent<tk2dSprite>();
        r1.color = tool.color;
        r2.color = tool.color;

        if (puntaFina){
          tk2dSprite p1 = go_PencilMenu.transform.Find("punta_fina").GetComponent<tk2dSprite>();
          p1.spriteId = p1.GetSpriteIdByName("pi_btn_menor_bg_sel");
          tk2dSprite p2 = go_PencilMenu.transform.Find("punta_gorda").GetComponent<tk2dSprite>();
          p2.spriteId = p2.GetSpriteIdByName("pi_btn_mayor_bg");
        }
        else
        {
          tk2dSprite p1 = go_PencilMenu.transform.Find("punta_gorda").GetComponent<tk2dSprite>();
          p1.spriteId = p1.GetSpriteIdByName("pi_btn_mayor_bg_sel");
          tk2dSprite p2 = go_PencilMenu.transform.Find("punta_fina").GetComponent<tk2dSprite>();
          p2.spriteId = p2.GetSpriteIdByName("pi_btn_menor_bg");
        }
      }
      yield return null;
    }

    IEnumerator hidePencils(){
      if (visiblePencils)
      {
        visiblePencils = false;
        Transform optn = go_Menu.transform.Find("option_pencil");
        Transform opt1 = optn.Find("sel");
        Transform opt2 = optn.Find("back");

        opt1.gameObject.SetActive(false);
        opt2.gameObject.SetActive(true);
        iTween.MoveTo(go_PencilMenu, iTween.Hash("y", -100, "time",Menu_speed));
      }
      yield return null;
    }

    IEnumerator showWaxs(){
      if (!visibleWaxs)
      {
        visibleWaxs = true;
        Transform optn = go_Menu.transform.Find("option_wax");
        Transform opt1 = optn.Find("sel");
        Transform opt2 = optn.Find("back");

        opt1.gameObject.SetActive(true);
        opt2.gameObject.SetActive(false);
        iTween.MoveTo(go_WaxMenu, iTween.Hash("y", 230, "time",Menu_speed));

        tk2dSprite r1 = go_WaxMenu.transform.Find("punta_fina").Find("color").GetComponent<tk2dSprite>();
        tk2dSprite r2 = go_WaxMenu.transform.Find("punta_gorda").Find("color").GetComponent<tk2dSprite>();
        tk2dSprite tool = go_ActiveTool.transform.Find("ActiveWax").GetComponent<tk2dSprite>();
        r1.color = tool.color;
        r2.color = tool.color;

        if (puntaFina){

          tk2dSprite p1 = go_WaxMenu.transform.Find("punta_fina").GetComponent<tk2dSprite>();
          p1.spriteId = p1.GetSpriteIdByName("pi_btn_menor_bg_sel");
          tk2dSprite p2 = go_WaxMenu.transform.Find("punta_gorda").GetComponent<tk2dSprite>();
          p2.spriteId = p2.GetSpriteIdByName("pi_btn_mayor_bg");
        }
        else
        {
          tk2dSprite p1 = go_WaxMenu.transform.Find("punta_gorda").GetComponent<tk2dSprite>();
          p1.spriteId = p1.GetSpriteIdByName("pi_btn_mayor_bg_sel");
          tk2dSprite p2 = go_WaxMenu.transform.Find("punta_fina").GetComponent<tk2dSprite>();
          p2.spriteId = p2.GetSpriteIdByName("pi_btn_menor_bg");
        }

      }
      yield return null;
    }

    IEnumerator hideWaxs(){
      if (visibleWaxs)
      {
        visibleWaxs = false;
        Transform optn = go_Menu.transform.Find("option_wax");
        Transform opt1 = optn.Find("sel");
        Transform opt2 = optn.Find("back");

        opt1.gameObject.SetActive(false);
        opt2.gameObject.SetActive(true);
        iTween.MoveTo(go_WaxMenu, iTween.Hash("y", -100, "time",Menu_speed));
      }
      yield return null;
    }

    /// <summary>
    /// Raises the eraser submenu; it has no tip or colour state to refresh.
    /// </summary>
    IEnumerator showErasers(){
      if (!visibleEraser)
      {
        visibleEraser = true;
        Transform optn = go_Menu.transform.Find("option_eraser");
        Transform opt1 = optn.Find("sel");
        Transform opt2 = optn.Find("back");

        opt1.gameObject.SetActive(true);
        opt2.gameObject.SetActive(false);
        iTween.MoveTo(go_EraserMenu, iTween.Hash("y", 230, "time",Menu_speed));
      }
      yield return null;
    }

    IEnumerator hideErasers(){
      if (visibleEraser)
      {
        visibleEraser = false;
        Transform optn = go_Menu.transform.Find("option_eraser");
        Transform opt1 = optn.Find("sel");
        Transform opt2 = optn.Find("back");

        opt1.gameObject.SetActive(false);
        opt2.gameObject.SetActive(true);
        iTween.MoveTo(go_EraserMenu, iTween.Hash("y", -100, "time",Menu_speed));
      }
      yield return null;
    }

    IEnumerator showStickers(){
      // Stickers and backgrounds rise only to y 200 and also switch on their scroll lists.
      if(!visibleSticker)
      {
        visibleSticker = true;
        Transform optn = go_Menu.transform.Find("option_sticker");
        Transform opt1 = optn.Find("sel");
        Transform opt2 = optn.Find("back");

        // Painting is switched off while stickers are being picked.
        Painter.SendMessage("SelectNone");
        opt1.gameObject.SetActive(true);
        opt2.gameObject.SetActive(false);
        stickersScroll.SetActive(true);

        iTween.MoveTo(go_StickerMenu, iTween.Hash("y", 200, "time",Menu_speed));
      }
      yield return null;
    }

    /// <summary>
    /// Public so other components can close the sticker list.
    /// </summary>
    public  IEnumerator hideStickers(){
      if (visibleSticker){
        visibleSticker = false;
        	Transform optn = go_Menu.transform.Find("option_sticker");
        	Transform opt1 = optn.Find("sel");
        	Transform opt2 = optn.Find("back");

        // Closing the sticker list re-selects the brush. This happens only when the list was open,
        // so hideALL sends SelectBrush only when stickers or backgrounds were showing.
        Painter.SendMessage("SelectBrush");
        opt1.gameObject.SetActive(false);
        opt2.gameObject.SetActive(true);
        stickersScroll.SetActive(false);

        iTween.MoveTo(go_StickerMenu, iTween.Hash("y",  -200, "time",Menu_speed));
      }
      yield return null;
    }

    IEnumerator showBg(){
      if(!visibleBg)
      {
        visibleBg = true;
        Transform optn = go_Menu.transform.Find("option_background");
        Transform opt1 = optn.Find("sel");
        Transform opt2 = optn.Find("back");

        opt1.gameObject.SetActive(true);
        opt2.gameObject.SetActive(false);
        backgroundsScroll.SetActive(true);

        iTween.MoveTo(go_BgMenu, iTween.Hash("y", 200, "time",Menu_speed));
      }
      yield return null;
    }

    /// <summary>
    /// Mirrors hideStickers for the background list, including re-selecting the brush when it was
    /// open.
    /// </summary>
    public  IEnumerator hideBg(){
      if (visibleBg){
        visibleBg = false;
        Transform optn = go_Menu.transform.Find("option_background");
        Transform opt1 = optn.Find("sel");
        Transform opt2 = optn.Find("back");

      Painter.SendMessage("SelectBrush");
        opt1.gameObject.SetActive(false);
        opt2.gameObject.SetActive(true);
        backgroundsScroll.SetActive(false);

        iTween.MoveTo(go_BgMenu, iTween.Hash("y",  -200, "time",Menu_speed));
      }
      yield return null;
    }

    /// <summary>
    /// Each hide runs synchronously up to its yield, so all six submenus are flagged hidden before
    /// this coroutine returns control to the caller.
    /// </summary>
    IEnumerator hideALL(){
      StartCoroutine(hideBg());
      StartCoroutine(hideErasers());
      StartCoroutine(hidePencils());
      StartCoroutine(hideWaxs());
      StartCoroutine(hideRotus());
      StartCoroutine(hideStickers());

      yield return null;
  }

  /// <summary>
  /// Stores the fine-tip choice and updates only the rotulador menu's tip sprites; the pencil and
  /// wax menus pick the choice up the next time they are shown.
  /// </summary>
  public void selectSmallTip(){
    puntaFina = true;

    tk2dSprite p1 = go_RotuMenu.transform.Find("punta_fina").GetComponent<tk2dSprite>();
    p1.spriteId = p1.GetSpriteIdByName("pi_btn_menor_bg_sel");
    tk2dSprite p2 = go_RotuMenu.transform.Find("punta_gorda").GetComponent<tk2dSprite>();
    p2.spriteId = p2.GetSpriteIdByName("pi_btn_mayor_bg");

  }

  public void selectBigTip(){
    puntaFina = false;

    tk2dSprite p1 = go_RotuMenu.transform.Find("punta_gorda").GetComponent<tk2dSprite>();
    p1.spriteId = p1.GetSpriteIdByName("pi_btn_mayor_bg_sel");
    tk2dSprite p2 = go_RotuMenu.transform.Find("punta_fina").GetComponent<tk2dSprite>();
    p2.spriteId = p2.GetSpriteIdByName("pi_btn_menor_bg");
  }

  /// <summary>
  /// Remembers the rotulador as lastTool, shows its indicator in the chosen colour, and copies the
  /// colour onto the submenu's tip swatches.
  /// </summary>
  public void selectColor(Color colorSelected){
    lastTool = 1;
    hideAllActiveTools();
    Component tool = go_ActiveTool.transform.Find("ActiveRotu");
    tool.gameObject.SetActive(true);
    tool.GetComponent<tk2dSprite>().color = colorSelected;

    tk2dSprite r1 = go_RotuMenu.transform.Find("punta_fina").Find("color").GetComponent<tk2dSprite>();
    tk2dSprite r2 = go_RotuMenu.transform.Find("punta_gorda").Find("color").GetComponent<tk2dSprite>();
    r1.color = colorSelected;
    r2.color = colorSelected;

    StartCoroutine(hideALL());
    StartCoroutine(hideMenu());


    // These messages come after hideALL, whose hideStickers or hideBg may already have sent
    // SelectBrush, so the colour and tip set here are the last ones the Painter receives.
    Painter.SendMessage("SelectBrush");
    Painter.SendMessage("SetColor", colorSelected);
    if (puntaFina)
      Painter.SendMessage("SelectSmallTip");
    else
      Painter.SendMessage("SelectBigTip");


  }

  /// <summary>
  /// Like selectColor, with the pencil indicator and submenu; lastTool 2 makes moveUpMenu reopen
  /// the pencil menu.
  /// </summary>
  public void selectPencilColor(Color colorSelected){
    lastTool = 2;
    hideAllActiveTools();
    Component tool = go_ActiveTool.transform.Find("ActivePencil");
    tool.gameObject.SetActive(true);
    tool.GetComponent<tk2dSprite>().color = colorSelected;


    tk2dSprite r1 = go_PencilMenu.transform.Find("punta_fina").Find("color").GetComponent<tk2dSprite>();
    tk2dSprite r2 = go_PencilMenu.transform.Find("punta_gorda").Find("color").GetComponent<tk2dSprite>();
    r1.color = colorSelected;
    r2.color = colorSelected;

    StartCoroutine(hideALL());
    StartCoroutine(hideMenu());


    // The tip is chosen through separate pencil messages, and the colour is sent afterwards.
    if (puntaFina)
      Painter.SendMessage("SelectSmallPencil");
    else
      Painter.SendMessage("SelectBigPencil");

    Painter.SendMessage("SetColor", colorSelected);

  }

  public void selectSmallTipPen(){
    puntaFina = true;

    tk2dSprite p1 = go_PencilMenu.transform.Find("punta_fina").GetComponent<tk2dSprite>();
    p1.spriteId = p1.GetSpriteIdByName("pi_btn_menor_bg_sel");
    tk2dSprite p2 = go_PencilMenu.transform.Find("punta_gorda").GetComponent<tk2dSprite>();
    p2.spriteId = p2.GetSpriteIdByName("pi_btn_mayor_bg");

  }

  public void selectBigTipPen(){
    puntaFina = false;

    tk2dSprite p1 = go_PencilMenu.transform.Find("punta_gorda").GetComponent<tk2dSprite>();
    p1.spriteId = p1.GetSpriteIdByName("pi_btn_mayor_bg_sel");
    tk2dSprite p2 = go_PencilMenu.transform.Find("punta_fina").GetComponent<tk2dSprite>();
    p2.spriteId = p2.GetSpriteIdByName("pi_btn_menor_bg");
  }

  public void selectWaxColor(Color colorSelected){
    // Wax counterpart of selectPencilColor; lastTool 3 makes moveUpMenu reopen the wax menu.
    lastTool = 3;
    hideAllActiveTools();
    Component tool = go_ActiveTool.transform.Find("ActiveWax");
    tool.gameObject.SetActive(true);
    tool.GetComponent<tk2dSprite>().color = colorSelected;

    tk2dSprite r1 = go_WaxMenu.transform.Find("punta_fina").Find("color").GetComponent<tk2dSprite>();
    tk2dSprite r2 = go_WaxMenu.transform.Find("punta_gorda").Find("color").GetComponent<tk2dSprite>();
    r1.color = colorSelected;
    r2.color = colorSelected;

    StartCoroutine(hideALL());
    StartCoroutine(hideMenu());

    if (puntaFina)
      Painter.SendMessage("SelectSmallWax");
    else
      Painter.SendMessage("SelectBigWax");

    Painter.SendMessage("SetColor", colorSelected);
  }

  public void selectSmallTipWax(){
    // Wax-menu counterpart of selectSmallTip; it also updates the shared puntaFina.
    puntaFina = true;
	tk2dSprite p1 = go_WaxMenu.transform.Find("punta_fina").GetComponent<tk2dSprite>();
	p1.spriteId = p1.GetSpriteIdByName("pi_btn_menor_bg_sel");
	tk2dSprite p2 = go_WaxMenu.transform.Find("punta_gorda").GetComponent<tk2dSprite>();
	p2.spriteId = p2.GetSpriteIdByName("pi_btn_mayor_bg");
  }

  public void selectBigTipWax(){
    puntaFina = false;
    tk2dSprite p1 = go_WaxMenu.transform.Find("punta_gorda").GetComponent<tk2dSprite>();
    p1.spriteId = p1.GetSpriteIdByName("pi_btn_mayor_bg_sel");
    tk2dSprite p2 = go_WaxMenu.transform.Find("punta_fina").GetComponent<tk2dSprite>();
    p2.spriteId = p2.GetSpriteIdByName("pi_btn_menor_bg");
  }

    /// <summary>
    /// Shows the Lapiz indicator and sends SelectPencil. It then fixes the colour to opaque black
    /// (0, 0, 0, 1) and does not touch lastTool.
    /// </summary>
    public void selectPencil(){
    hideAllActiveTools();
    go_ActiveTool.transform.Find("Lapiz").gameObject.SetActive(true);
    StartCoroutine(hideALL());
    StartCoroutine(hideMenu());
    Painter.SendMessage("SelectPencil");
    Color color = new Color (0f, 0f, 0f, 1f);
    Painter.SendMessage ("SetColor", color);

  }

  public void takeSnapShot(){
    // Setting the speed to zero before hiding makes the menu and submenus leave at once, so
    // nothing is mid-tween when the snapshot is taken.
    Menu_speed = 0.0f;
    StartCoroutine(hideALL());
    StartCoroutine(hideMenu());
  }
}
