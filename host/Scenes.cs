// Builds each screen's objects as its scene would: the scripts with every field they use set, the
// child objects they look up by name, and blank named textures where the art is missing.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Every object in a screen is made here, optionally under a parent and optionally inactive.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        GameObject g = new GameObject(name);
        // worldPositionStays false keeps the child at local zero position and unit scale. Snapshot
        // leaves both out.
        if (parent != null) g.transform.SetParent(parent.transform, false);
        // An object created inactive is switched off before any component is added to it.
        if (!active) g.SetActive(false);
        return g;
    }

    /// <summary>
    /// A new child object named name that holds a single component of type T.
    /// </summary>
    static T Add<T>(string name, GameObject parent) where T : Component
    {
        return Obj(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// A blank texture of the given size, 4x4 unless stated; only its name and size matter when Tex
    /// prints it.
    /// </summary>
    static Texture2D Tex(string name, int w = 4, int h = 4)
    {
        Texture2D t = new Texture2D(w, h);
        t.name = name;
        return t;
    }

    /// <summary>
    /// The sprite covers the whole 4x4 texture with its pivot in the middle. Sprite and texture
    /// share the name, so both print the same.
    /// </summary>
    static Sprite Spr(string name)
    {
        Sprite s = Sprite.Create(Tex(name), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }

    /// <summary>
    /// Each quad gets its own material with the Unlit/Transparent shader; the texture may be null.
    /// </summary>
    static T Quad<T>(string name, GameObject parent, Texture texture) where T : Renderer
    {
        GameObject g = Obj(name, parent);
        T r = g.AddComponent<T>();
        r.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
        r.sharedMaterial.mainTexture = texture;
        return r;
    }

    // The play/pause button (showing play) and the position slider, under an "audioTool" object.
    static (GameObject, Image, Slider, Sprite, Sprite) AudioTool(GameObject parent, string slider)
    {
        GameObject tool = Obj("audioTool", parent);
        Image play = Add<Image>("batonPlay", tool);
        play.sprite = Spr("btn_play");
        // The play sprite is both shown on batonPlay and returned. The pause sprite is returned
        // without being attached to any object.
        return (tool, play, Add<Slider>(slider, tool), play.sprite, Spr("btn_pause"));
    }

    /// <summary>
    /// A tinted tk2dSprite on a new child object.
    /// </summary>
    static tk2dSprite Sprite2d(string name, GameObject parent, Color color)
    {
        tk2dSprite s = Add<tk2dSprite>(name, parent);
        s.color = color;
        return s;
    }

    // An orthographic camera tagged and named MainCamera with one world unit per screen pixel,
    // (0,0) at the screen's lower left corner.
    static Camera MainCamera()
    {
        GameObject g = Obj("MainCamera");
        g.tag = "MainCamera";
        Camera cam = g.AddComponent<Camera>();
        // On a 1024x768 screen, the size is 384 and the camera sits at (512, 384, -10), looking
        // toward positive z.
        cam.orthographicSize = Screen.height / 2f;
        g.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -10);
        g.AddComponent<tk2dCamera>();
        return cam;
    }

    public static AgeSelectorScript Home()
    {
        // The root object carries AgeSelectorScript, and each field is set to a child with the
        // matching name.
        GameObject canvas = Obj("Home");
        AgeSelectorScript home = canvas.AddComponent<AgeSelectorScript>();
        home.barraSuperior = Add<Image>("barraSuperior", canvas);
        home.eligeVer = Add<Text>("eligeVer", canvas);
        home.marca = Add<RawImage>("marca", canvas);
        home.marcaTexto = Add<Text>("marcaTexto", canvas);
        home.txtversion = Add<Text>("txtversion", canvas);
        home.spinner = Obj("spinner", canvas);
        home.btnElegirVersion = Obj("btnElegirVersion", canvas);
        home.idiomTxt = Add<Text>("idiomTxt", home.btnElegirVersion);
        GameObject user = Obj("btnUsuario", canvas);
        home.userTxt = Add<Text>("userTxt", user);
        home.txtSalir = Add<Text>("txtSalir", Obj("btnSalir", canvas));
        // The two logo textures differ in size, so their prints tell them apart.
        home.melviraImg = Tex("melvira", 300, 120);
        home.zalmetoImg = Tex("zalmeto", 280, 100);
        home.andantinoVal = new List<Texture>();
        home.cescendoAnd = new List<Texture>();
        home.andantinoEng = new List<Texture>();
        home.imagenesBotones = new List<RawImage>();
        home.btnsDemo = new List<GameObject>();
        // Six level buttons, Nivel1 to Nivel6, each with a Demo child. Each of the three texture
        // lists gets six 200x260 textures, so list index i-1 lines up with Nivel i.
        for (int i = 1; i <= 6; i++)
        {
            home.andantinoVal.Add(Tex("andantino_val_" + i, 200, 260));
            home.cescendoAnd.Add(Tex("crescendo_" + i, 200, 260));
            home.andantinoEng.Add(Tex("andantino_en_" + i, 200, 260));
            RawImage level = Add<RawImage>("Nivel" + i, canvas);
            home.imagenesBotones.Add(level);
            home.btnsDemo.Add(Obj("Demo" + i, level.gameObject));
        }

        home.userPanel = Obj("userPanel", canvas);
        home.tituloLogin = Add<Text>("tituloLogin", home.userPanel);
        home.mail = Add<InputField>("mail", home.userPanel);
        home.password = Add<InputField>("password", home.userPanel);
        home.textoIniciarSesion = Add<Text>("textoIniciarSesion", Obj("btnIniciarSesion", home.userPanel));
        home.btnCancelar = Add<Text>("btnCancelar", Obj("btnCancelarUsuario", home.userPanel));
        home.idiomTxt2 = Add<Text>("idiomTxt2", home.userPanel);
        // userPanelState is created inactive; its children are active but show as off through
        // their parent.
        home.userPanelState = Obj("userPanelState", canvas, false);
        home.textPanelState = Add<Text>("textPanelState", home.userPanelState);
        home.spinnerPanelState = Obj("spinnerPanelState", home.userPanelState);

        home.downloadPanel = Obj("downloadPanel", canvas);
        GameObject panel = home.downloadPanel;
        // The download panel's script refers back to the home script through forImages.
        panelDescargasScript d = panel.AddComponent<panelDescargasScript>();
        d.forImages = home;
        d.title = Add<Text>("title", panel);
        d.imgSiringa = Add<RawImage>("imgSiringa", panel);
        d.btnCancelar = Add<Text>("btnCancelar", Obj("btnCerrar", panel));
        d.gameObjectLogin = Obj("login", panel);
        d.descrpLogin = Add<Text>("descrpLogin", d.gameObjectLogin);
        d.loginBtn = Add<Text>("loginBtn", Obj("btnLogin", d.gameObjectLogin));
        GameObject buy = Obj("comprar", panel);
        d.descrpComprar = Add<Text>("descrpComprar", buy);
        d.comprarBtn = Add<Text>("comprarBtn", Obj("btnComprar", buy));
        d.gameObjectDemo = Obj("demo", panel);
        d.descrpDemo = Add<Text>("descrpDemo", d.gameObjectDemo);
        GameObject demoButton = Obj("btnDemo", d.gameObjectDemo);
        // btnDemo holds both the Image and the Button. The Button goes into demoBtnImg, and the
        // label is a separate child Text.
        demoButton.AddComponent<Image>();
        d.demoBtnImg = demoButton.AddComponent<Button>();
        d.demoBtn = Add<Text>("demoBtn", demoButton);
        // These two sprites are only handed to the script; no object shows them at first.
        d.btnImgDescarga = Spr("btn_descarga");
        d.btnImgNormal = Spr("btn_normal");
        d.panelDescargando = Obj("panelDescargando", panel);
        d.descarga = Obj("descarga", d.panelDescargando);
        d.percentTxt = Add<Text>("percentTxt", d.panelDescargando);
        d.panelNoIternet = Obj("panelNoIternet", panel);
        d.panelNoIternetTxt = Add<Text>("panelNoIternetTxt", d.panelNoIternet);

        // Both panels are hidden after their children are built, so the children keep activeSelf
        // and are off only through their parent.
        home.userPanel.SetActive(false);
        home.downloadPanel.SetActive(false);
        return home;
    }

    public static ImagenesActivityScript Gallery()
    {
        // The gallery's texts, background and previous/next objects all sit under pestanyaEfecto.
        // The object is named "botonPre" while the field is botonePre, and Named looks it up by
        // the object's name.
        GameObject root = Obj("ImagenScene");
        ImagenesActivityScript s = root.AddComponent<ImagenesActivityScript>();
        s.pestanyaEfecto = Obj("pestanyaEfecto", root);
        s.tituloCancion = Add<Text>("tituloCancion", s.pestanyaEfecto);
        s.subTitulo = Add<Text>("subTitulo", s.pestanyaEfecto);
        s.indicador = Add<Text>("indicador", s.pestanyaEfecto);
        s.fondoImagen = Add<RawImage>("fondoImagen", s.pestanyaEfecto);
        s.botonePre = Obj("botonPre", s.pestanyaEfecto);
        s.botonNext = Obj("botonNext", s.pestanyaEfecto);
        s.pintarElement = Obj("pintarElement", root);
        return s;
    }

    public static ImagenPentagramaScript PicturesMusic()
    {
        GameObject root = Obj("ImagenPentagramaScene");
        ImagenPentagramaScript s = root.AddComponent<ImagenPentagramaScript>();
        // The AudioSource sits on the root next to the script, so Snapshot shows its play state on
        // the root line.
        s.audio = root.AddComponent<AudioSource>();
        s.pestanyaEfecto = Obj("pestanyaEfecto", root);
        s.tituloCancion = Add<Text>("tituloCancion", s.pestanyaEfecto);
        s.subTitulo = Add<Text>("subTitulo", s.pestanyaEfecto);
        s.fondoImagen = Add<RawImage>("fondoImagen", s.pestanyaEfecto);
        (s.audioTool, s.batonPlay, s.slider, s.btnPlay, s.btnPause) = AudioTool(s.pestanyaEfecto, "slider");
        s.pintarElement = Obj("pintarElement", root);
        // The tab template is parented under pestanyas and points back to the screen script. It is
        // stored as pestanyaPrefab and switched off, so the template itself never shows.
        GameObject tab = Obj("pestanya", Obj("pestanyas", s.pestanyaEfecto));
        PestanyaImagenPentagramaScript p = tab.AddComponent<PestanyaImagenPentagramaScript>();
        p.pestanyaImg = tab.AddComponent<Image>();
        p.tituloPestanya = Add<Text>("tituloPestanya", tab);
        p.parent = s;
        s.pestanyaPrefab = tab;
        tab.SetActive(false);
        return s;
    }

    public static VideoPentagramaScript Song()
    {
        GameObject root = Obj("VideoPentagramaScene");
        VideoPentagramaScript s = root.AddComponent<VideoPentagramaScript>();
        s.audio = root.AddComponent<AudioSource>();
        s.pestanyaEfecto = Obj("pestanyaEfecto", root);
        s.tituloCancion = Add<Text>("tituloCancion", s.pestanyaEfecto);
        s.subTitulo = Add<Text>("subTitulo", s.pestanyaEfecto);
        // Unlike the other texts and images, fondoImagen goes directly under the root, outside
        // pestanyaEfecto.
        s.fondoImagen = Add<RawImage>("fondoImagen", root);
        s.fondoTextura = Add<Image>("fondoTextura", s.pestanyaEfecto);
        s.placeholder = Add<RawImage>("placeholder", s.pestanyaEfecto);
        s.imgVideo = Add<RawImage>("imgVideo", s.pestanyaEfecto);
        s.miniatura = Add<Image>("miniatura", s.pestanyaEfecto);
        s.cartela = Add<Image>("cartela", s.pestanyaEfecto);
        (s.audioTool, s.batonPlay, s.posicionSlider, s.btnPlay, s.btnPause) = AudioTool(s.pestanyaEfecto, "posicionSlider");
        // The S2 sprites are only handed to the script and are not attached at first.
        s.indicadorS2 = Spr("indicador_s2");
        s.cartelaS2 = Spr("cartela_s2");
        GameObject tab = Obj("pestanya", Obj("pestanyas", s.pestanyaEfecto));
        PestanyaVideoPentagramaScript p = tab.AddComponent<PestanyaVideoPentagramaScript>();
        p.pestanyaImg = tab.AddComponent<Image>();
        p.tituloPestanya = Add<Text>("tituloPestanya", tab);
        p.parent = s;
        s.pestanyaPrefab = tab;
        tab.SetActive(false);
        return s;
    }

    public static PentagramaScript Staff()
    {
        // The staff screen needs only a title text next to its script.
        GameObject root = Obj("PentagramaScene");
        PentagramaScript s = root.AddComponent<PentagramaScript>();
        s.titulo = Add<Text>("titulo", root);
        return s;
    }

    // The colouring picture (512x512 world units in the middle of the screen) with its Painter,
    // the paint menu with its panels, and palette items.
    public static ControllerPaintMenu Paint()
    {
        MainCamera();
        GameObject pictureObj = Obj("Picture");
        // Placed at the screen centre and scaled by 512, so each child quad spans 512 world units,
        // the same as 512 screen pixels under MainCamera.
        pictureObj.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        pictureObj.transform.localScale = new Vector3(512, 512, 1);
        CPKPicture picture = pictureObj.AddComponent<CPKPicture>();
        // A 128x128 outline shown by the Lines quad.
        picture.picture = Outline("picture", 128);
        MeshRenderer back = Quad<MeshRenderer>("Back", pictureObj, null);
        back.gameObject.AddComponent<MeshFilter>();
        back.gameObject.AddComponent<BoxCollider>();
        // The z offsets put Back and Border behind Lines. Only Back gets a collider.
        back.transform.localPosition = new Vector3(0, 0, 0.001f);
        MeshRenderer lines = Quad<MeshRenderer>("Lines", pictureObj, picture.picture);
        lines.gameObject.AddComponent<MeshFilter>();
        MeshRenderer border = Quad<MeshRenderer>("Border", pictureObj, null);
        border.gameObject.AddComponent<MeshFilter>();
        border.transform.localPosition = new Vector3(0, 0, 0.003f);
        // Painter is added last, after the picture and its three quads exist.
        pictureObj.AddComponent<Painter>();

        GameObject toolbox = Obj("PaintMenu");
        ControllerPaintMenu menu = toolbox.AddComponent<ControllerPaintMenu>();
        menu.Painter = pictureObj;
        menu.Menu_speed = 0.3f;
        menu.go_Menu = Obj("Menu", toolbox);
        menu.go_Menu.transform.localPosition = new Vector3(0, -200, 0);
        // Six menu options, each with an inactive "sel" child and an active "back" child.
        foreach (string option in new[] { "rotu", "pencil", "wax", "eraser", "sticker", "background" })
        {
            GameObject o = Obj("option_" + option, menu.go_Menu);
            Obj("sel", o, false);
            Obj("back", o);
        }
        menu.go_RotuMenu = ToolPanel("RotuMenu", toolbox, menu, "selectColor", "selectSmallTip", "selectBigTip",
            ("rotu_rojo", Color.red), ("rotu_verde", Color.green), ("rotu_azul", Color.blue), ("rotu_amarillo", new Color(1, 0.92f, 0.016f, 1)));
        menu.go_PencilMenu = ToolPanel("PencilMenu", toolbox, menu, "selectPencilColor", "selectSmallTipPen", "selectBigTipPen",
            ("lapiz_negro", Color.black), ("lapiz_naranja", new Color(1, 0.5f, 0, 1)));
        menu.go_WaxMenu = ToolPanel("WaxMenu", toolbox, menu, "selectWaxColor", "selectSmallTipWax", "selectBigTipWax",
            ("cera_morada", new Color(0.5f, 0, 0.5f, 1)), ("cera_marron", new Color(0.6f, 0.3f, 0.1f, 1)));
        menu.go_EraserMenu = Obj("EraserMenu", toolbox);
        menu.go_StickerMenu = Obj("StickerMenu", toolbox);
        menu.go_BgMenu = Obj("BgMenu", toolbox);
        // The sticker and background scrolls start hidden inside their panels.
        menu.stickersScroll = Obj("stickersScroll", menu.go_StickerMenu, false);
        menu.backgroundsScroll = Obj("backgroundsScroll", menu.go_BgMenu, false);
        // These four panels move to y -100; the sticker and background panels stay at the origin.
        foreach (GameObject p in new[] { menu.go_RotuMenu, menu.go_PencilMenu, menu.go_WaxMenu, menu.go_EraserMenu })
            p.transform.localPosition = new Vector3(0, -100, 0);
        menu.go_ActiveTool = Obj("ActiveTool", toolbox);
        // Five tk2d sprites under ActiveTool. Only ActiveRotu starts active.
        foreach (string tool in new[] { "ActiveRotu", "ActiveEraser", "ActivePencil", "ActiveWax", "Lapiz" })
            Sprite2d(tool, menu.go_ActiveTool, Color.white).gameObject.SetActive(tool == "ActiveRotu");
        menu.snapButton = Obj("snapButton", toolbox);
        // The snap button sits at y 800, with a PaintToolDetail pointing back to the toolbox.
        menu.snapButton.transform.localPosition = new Vector3(0, 800, 0);
        PaintToolDetail snap = menu.snapButton.AddComponent<PaintToolDetail>();
        snap.toolbox = toolbox;
        // One white tile.
        menu.drawTiles = new[] { Sprite2d("Tile1", toolbox, Color.white) };
        return menu;
    }

    // A tool panel: the two tips (each a sprite with a "color" child, tapping it picks the tip)
    // and one palette item per colour, tinted with its colour.
    static GameObject ToolPanel(string name, GameObject toolbox, ControllerPaintMenu menu, string pick, string small, string big, params (string name, Color color)[] colors)
    {
        // Each tip is a white sprite with a white "color" child and a PaintToolDetail holding the
        // toolbox and the tip's own sprite. Each colour item gets a PaintToolDetail the same way.
        GameObject panel = Obj(name, toolbox);
        foreach (string tip in new[] { "punta_fina", "punta_gorda" })
        {
            tk2dSprite s = Sprite2d(tip, panel, Color.white);
            Sprite2d("color", s.gameObject, Color.white);
            PaintToolDetail item = s.gameObject.AddComponent<PaintToolDetail>();
            item.toolbox = toolbox;
            item.sprite = s;
        }
        foreach ((string n, Color c) in colors)
        {
            tk2dSprite s = Sprite2d(n, panel, c);
            PaintToolDetail item = s.gameObject.AddComponent<PaintToolDetail>();
            item.toolbox = toolbox;
            item.sprite = s;
        }
        return panel;
    }

    // A picture outline: a black frame and a cross, transparent elsewhere, so fills have four regions.
    static Texture2D Outline(string name, int size)
    {
        Texture2D t = Tex(name, size, size);
        Color32[] px = new Color32[size * size];
        for (int y = 0; y < size; y++)
            for (int x = 0; x < size; x++)
            {
                // A 2-pixel frame and a 1-pixel cross at size/2. For size 128 that is columns 0,
                // 1, 126, 127 and 64, and the same rows.
                bool line = x < 2 || y < 2 || x >= size - 2 || y >= size - 2 || x == size / 2 || y == size / 2;
                // Pixels are stored row by row from the bottom row; lines are opaque black,
                // everything else transparent black.
                px[y * size + x] = line ? new Color32(0, 0, 0, 255) : new Color32(0, 0, 0, 0);
            }
        t.SetPixels32(px);
        // Apply uploads the pixels so the texture shows them; GetPixels32 reads them back.
        t.Apply();
        return t;
    }

    public static GameObject Touch()
    {
        MainCamera();
        GameObject root = Obj("TouchScene");
        GameObject pad = Obj("TouchPad", root);
        MeshRenderer padRenderer = pad.AddComponent<MeshRenderer>();
        // This material gets the Unlit/Texture shader and no texture.
        padRenderer.sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
        pad.AddComponent<PaintTouchControl>();

        GameObject sprite = Obj("PaintSprite", root);
        // The sprite sits at the screen centre, scaled by 100, over a 256x256 texture, and paints
        // with radius 20 in blue.
        sprite.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        sprite.transform.localScale = new Vector3(100, 100, 1);
        SpriteRenderer sr = sprite.AddComponent<SpriteRenderer>();
        sr.sprite = Sprite.Create(Tex("paint_sprite", 256, 256), new Rect(0, 0, 256, 256), new Vector2(0.5f, 0.5f));
        sr.sprite.name = "paint_sprite";
        NewPaintToolScript tool = sprite.AddComponent<NewPaintToolScript>();
        tool.radius = 20;
        tool.InitialColor = Color.blue;

        Obj("initPaint", root).AddComponent<initPaint>();

        PaintToolController controller = Obj("PaintToolController", root).AddComponent<PaintToolController>();
        // The canvas quad has a 256x256 texture. The 16x16 brush quad starts hidden.
        controller.Lienzo = Quad<MeshRenderer>("Lienzo", root, Tex("lienzo", 256, 256)).transform;
        MeshRenderer brush = Quad<MeshRenderer>("Brush", root, Tex("brush", 16, 16));
        brush.gameObject.SetActive(false);
        controller.Brush = brush.transform;

        GameObject over = Obj("MouseOverArea", root);
        // A 200-unit square with a collider at the screen centre. Its custom cursor is a 32x32
        // texture, and a child Image is also named "cursor".
        over.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        over.transform.localScale = new Vector3(200, 200, 1);
        over.AddComponent<BoxCollider>();
        MouseOver mo = over.AddComponent<MouseOver>();
        mo.activo = true;
        mo.customCursor = Tex("cursor", 32, 32);
        mo.cursorDeMierda = Add<Image>("cursor", over);
        // Only the root is returned, so Program keeps no main script for this screen.
        return root;
    }

    public static GameObject Fade()
    {
        MainCamera();
        GameObject root = Obj("FadeScene");
        GameObject fade = Obj("Fade", root);
        // The fade object holds a collider, a camera anchor and FadeScript. Its tiled sprite
        // starts black.
        fade.AddComponent<BoxCollider>();
        fade.AddComponent<tk2dCameraAnchor>();
        FadeScript script = fade.AddComponent<FadeScript>();
        script.fadeSprite = Add<tk2dTiledSprite>("fadeSprite", fade);
        script.fadeSprite.color = Color.black;

        GameObject canvas = Obj("FadeCanvas", root);
        // The canvas side of the fade: a PanelFade with its image as a child.
        PanelFade panel = canvas.AddComponent<PanelFade>();
        panel.fadeImage = Add<Image>("fadeImage", canvas);
        return root;
    }
}
