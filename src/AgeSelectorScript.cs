/*
 * Drives the start screen: the local database is created, the stored language is read, labels are
 * localized, and the brand, bar colour and button textures are chosen per language. A saved user
 * is signed in again when the device is online. openSession posts salted MD5 tokens to the store,
 * decrypts each AES response and records every known purchased book whose device limit allows this
 * device. It then runs checkUpdates and saves the user. closeSession unregisters this device for
 * every stored product and deletes the products. Shared state passes through GameState.Instance
 * and DBManager, which panelDescargasScript also reads.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

public class AgeSelectorScript : MonoBehaviour {
    /// <summary>
    /// Prefixed to every string hashed into passwords and request tokens here, so the server has to
    /// use the same value for the tokens to match.
    /// </summary>
    private string salt = "SALT_PLACEHOLDER";

    public Image barraSuperior;
    DBManager dBManager;
    public Text eligeVer, userTxt,idiomTxt, idiomTxt2, btnCancelar, marcaTexto,tituloLogin,textoIniciarSesion, textPanelState,txtSalir, txtversion;

    public GameObject spinner;
    public GameObject userPanel;
    public GameObject downloadPanel;
    public GameObject userPanelState;
    public GameObject spinnerPanelState;
    public GameObject btnElegirVersion;
    public InputField mail;
    public InputField password;

    /// <summary>
    /// One of these three lists is copied into selectedImages and indexed in step with
    /// imagenesBotones, so each needs at least as many textures as there are buttons.
    /// </summary>
    public List<Texture> andantinoVal;
    public List<Texture> cescendoAnd;
    public List<Texture> andantinoEng;

    /// <summary>
    /// Set in Start from the language. If no branch matches, it keeps its Inspector value.
    /// panelDescargasScript reads it at index level minus one.
    /// </summary>
    public List<Texture> selectedImages;

    public List<RawImage> imagenesBotones;

    /// <summary>
    /// Update indexes entries 0 to 5 against the first six ISBNs, so at least six demo buttons are
    /// required.
    /// </summary>
    public List<GameObject> btnsDemo;
    public RawImage marca;

    public Texture melviraImg;
    public Texture zalmetoImg;

    // Use this for initialization
    void Start () {
        // StartCoroutine runs CreateDatabase up to its first yield before returning, so the
        // getLanguaje calls below only see what that first part has set up.
        dBManager = new DBManager();
        StartCoroutine(dBManager.CreateDatabase());
        // Strips a _DEMO suffix so a session left in a demo returns to the full language key; for
        // example VAL_DEMO becomes VAL.
        GameState.Instance.ActiveUserLanguaje = dBManager.getLanguaje().Replace("_DEMO", "");

        Debug.Log("verison languaje: "+GameState.Instance.ActiveUserLanguaje);
        
        spinner.SetActive(false);

        // Clears the unit, BPM and popup flag in the shared state each time this screen starts.
        GameState.Instance.ActiveUserUnit = -1;
        GameState.Instance.CurrentBPM = -1;
        GameState.Instance.FromPopUp = false;

        // With no language chosen yet, the versions scene loads on top of this one and all
        // labelling and texture setup below is skipped.
        if (dBManager.getLanguaje().Equals("undefined"))
        {
            SceneManager.LoadScene("VersionesScene", LoadSceneMode.Additive);

        }
        else
        {

            eligeVer.text = Utilities.getLocalizedMessage("Titulo_Escoje_Idioma");

            userTxt.text = Utilities.getLocalizedMessage("usuario");
            tituloLogin.text = textoIniciarSesion.text = Utilities.getLocalizedMessage("conectar");
            txtSalir.text = Utilities.getLocalizedMessage("salir");

            idiomTxt2.text = idiomTxt.text = Utilities.getLocalizedMessage("idioma");

            btnCancelar.text = Utilities.getLocalizedMessage("cancelar");

            // A saved user only gets its name shown and, when online, an automatic sign-in.
            if (dBManager.getCurrentUser() != null)
            {
                userTxt.text = dBManager.getCurrentUser().name;

                if (GameState.Instance.HasInternet)
                {
                    // Passes the stored password hash with hashed true, so openSession sends it
                    // as-is instead of hashing it a second time.
                    StartCoroutine(openSession(dBManager.getCurrentUser().email, dBManager.getCurrentUser().pass, true));
                }
            }
            else
            {
                userTxt.text = Utilities.getLocalizedMessage("conectar");
            }


         

            // ES_ES has to be tested before the plain ES case, because any string containing ES_ES
            // also contains ES and would otherwise take the second branch.
            if (GameState.Instance.ActiveUserLanguaje.Contains("ES_ES"))
            {
                marcaTexto.text = "Tutti crescendo";
                marca.texture = melviraImg;
                marca.SetNativeSize();

                if (GameState.Instance.ActiveUserLanguaje.Contains("ES_ES"))
                {
                    selectedImages = cescendoAnd;

                    // RGB 0, 122, 47 out of 255, divided down to Unity's 0 to 1 colour range.
                    barraSuperior.color = new Color(0, 122f / 255f, 47f / 255f, 255f / 255f);
                }

                btnElegirVersion.SetActive(false);

            }
            else if (GameState.Instance.ActiveUserLanguaje.Contains("VAL") || GameState.Instance.ActiveUserLanguaje.Contains("EN") || GameState.Instance.ActiveUserLanguaje.Contains("ES"))
            {
                marcaTexto.text = "Andantino";
                marca.texture = zalmetoImg;
                marca.SetNativeSize();

                // EN gets its own textures; VAL and ES both fall through to andantinoVal.
                if (GameState.Instance.ActiveUserLanguaje.Contains("EN"))
                {
                    selectedImages = andantinoEng;
                }
                else
                {
                    selectedImages = andantinoVal;
                }
            }
  
            // Throws if selectedImages has fewer entries than imagenesBotones, which stops Start
            // at this point.
            for (int i = 0; i < imagenesBotones.Count; i++)
            {
                imagenesBotones[i].texture = selectedImages[i];

            }
        }
        


    }

    // Boton USUARIO
    public void goUser()
    {
        // Toggles the sign-in state: a signed-in user is signed out and their device registrations
        // are removed; otherwise the login panel opens.
        if (dBManager.getCurrentUser() != null)
        {
            dBManager.quitUser();
            userTxt.text = Utilities.getLocalizedMessage("conectar");
            
            
            StartCoroutine(closeSession());
        }
        else
        {
            downloadPanel.SetActive(false);
            userPanel.SetActive(true);
        }

    }

    /// <summary>
    /// The delDevice results are only logged, and every local product is deleted afterwards whether
    /// or not the server calls succeeded.
    /// </summary>
    IEnumerator closeSession()
    {
        textPanelState.text = "";
        spinnerPanelState.SetActive(true);

        // Por cada libro...
        foreach (Metronomo product in dBManager.getProducts())
        {
            // The token covers the salt, order detail id and device id, so the server can check it
            // for this exact device and order.
            byte[] bytes = Encoding.ASCII.GetBytes(salt + product.idDetail + SystemInfo.deviceUniqueIdentifier);
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] hash = md5.ComputeHash(bytes);
            // BitConverter gives dashed upper-case pairs such as AB-0F. Removing the dashes and
            // lower-casing yields the 32-character lower-case hex used for every token here.
            string spassword = BitConverter.ToString(hash).Replace("-", "").ToLower();

            WWWForm form = new WWWForm();
            form.AddField("id_order_detail", product.idDetail);
            form.AddField("function", "delDevice");
            form.AddField("device", SystemInfo.deviceUniqueIdentifier);
            form.AddField("token", spassword);


            string urlTienda = "https://store.example/itbook/";
            WWW www = new WWW(urlTienda, form);
            yield return www;
            Debug.Log("Borrado " + www.text + ", error: " + www.error);
        }
        // Runs only after every product request has finished, because each loop pass yields on its
        // request.
        dBManager.deleteAllProducts();

        spinnerPanelState.SetActive(false);

        yield return 0;
    }  

    // Cerrar USUARIO
    public void closeUser()
    {
        userPanel.SetActive(false);
    }

    // Boton INFO
    public void goInfo()
    {
    }

    // Boton Salir
    public void goPutCalle()
    {
        Application.Quit();
    }


    // Boton Versiones
    public void goVersiones()
    {
        SceneManager.LoadScene("VersionesScene", LoadSceneMode.Additive);
    }

    // Boton Nivel
    public void goNivel(int number)
    {
        // Levels are numbered from 1, so the ISBN index is number minus one. For example, level 3
        // with language VAL checks key 3_VAL and ISBN entry 2.
        if (dBManager.isDownloadedCuaderno(number + "_" + GameState.Instance.ActiveUserLanguaje) && dBManager.isPurchased(IdentificadoresAppScript.getIsbns()[number-1]))
        {
            GameState.Instance.ActiveUserAge = number;
            GameState.Instance.ActiveUserUnit = 0;
            GameState.Instance.CurrentPageBookSelected = 0;
            spinner.SetActive(true);
            SceneManager.LoadScene("PrinvipalViewerScene");
        }
        else
        {
            // Must be set before the panel is activated, because panelDescargasScript.OnEnable
            // reads ActiveUserAge as soon as it becomes active.
            GameState.Instance.ActiveUserAge = number;
            downloadPanel.SetActive(true);
        }
    }




    IEnumerator closeLecturaAviso()
    {

        yield return new WaitForSeconds(0.45f);


    }


    IEnumerator timerCloseLecturaAviso()
    {
        yield return new WaitForSeconds(5.45f);
        StartCoroutine(closeLecturaAviso());
    }

    /// <summary>
    /// Reports false on any request error and true otherwise, through the callback, once the
    /// request completes.
    /// </summary>
    IEnumerator checkInternetConnection(Action<bool> action)
    {
        WWW www = new WWW("https://google.com");
        yield return www;
        if (www.error != null)
        {
            action(false);
        }
        else
        {
            action(true);
        }
    }

    // Cuando se pulsa Iniciar Sesión en el panel de USUARIO
    public IEnumerator openSession(string userString, string pass, bool hashed = false)
    {
        // Yielding first means the panel and spinner only change on the frame after StartCoroutine
        // is called.
        yield return 0;
        bool todoOk = false;
        userPanelState.SetActive(true);
        textPanelState.text = "";
        spinnerPanelState.SetActive(true);
        iTween.RotateBy(spinnerPanelState, iTween.Hash("z", -180f, "time", 300f, "easetype", "linear", "looptype", iTween.LoopType.loop));

        // Both hashes are always computed, but when hashed is true the incoming pass is already
        // the stored hash and is used unchanged.
        byte[] bytes = Encoding.ASCII.GetBytes(salt + pass);
        MD5 md5 = System.Security.Cryptography.MD5.Create();
        byte[] hash = md5.ComputeHash(bytes);
        string spassword = hashed ? pass : BitConverter.ToString(hash).Replace("-", "").ToLower();

        // The request token binds user and password hash: MD5 of salt, user and spassword, in that
        // order.
        bytes = Encoding.ASCII.GetBytes(salt + userString + spassword);
        md5 = System.Security.Cryptography.MD5.Create();
        hash = md5.ComputeHash(bytes);
        string token = BitConverter.ToString(hash).Replace("-", "").ToLower();

        WWWForm form = new WWWForm();
        form.AddField("user", userString);
        form.AddField("passwd", spassword);
        form.AddField("function", "getUser");
        form.AddField("token", token);

        string urlTienda = "https://store.example/itbook/";
        WWW www = new WWW(urlTienda, form);
        yield return www;

        if (www.error != null)
        {
            textPanelState.text = www.error;
        }
        else
        {
            // The response body is AES-encrypted, and its decrypted bytes are read as ASCII JSON.
            string aux = Encoding.ASCII.GetString(AES_Decrypt(www.bytes));
            // A body shorter than five characters, such as an empty JSON array [], is treated as
            // no such user.
            if (aux.Length < 5)
            {
                spinnerPanelState.SetActive(false);
                textPanelState.text = Utilities.getLocalizedMessage("noExisteUsuario");
            }
            else
            {

                // JsonUtility cannot parse a top-level array, so the brackets are blanked to read
                // a one-element array as a single object.
                userIdClass userId = JsonUtility.FromJson<userIdClass>(aux.Replace('[', ' ').Replace(']', ' '));

                // The token for getBooksBought is MD5 of the salt and the customer id alone.
                bytes = Encoding.ASCII.GetBytes(salt + userId.id_customer);
                md5 = System.Security.Cryptography.MD5.Create();
                hash = md5.ComputeHash(bytes);
                token = BitConverter.ToString(hash).Replace("-", "").ToLower();


                // Recuperar los libros comprados
                form = new WWWForm();
                form.AddField("id_customer", userId.id_customer);
                form.AddField("function", "getBooksBought");
                form.AddField("token", token);

                www = new WWW(urlTienda, form);
                yield return www;

                if (www.error != null)
                {
                    Debug.Log(www.error);
                    spinnerPanelState.SetActive(false);
                    textPanelState.text = www.error;
                }
                else
                {
                    aux = Encoding.ASCII.GetString(AES_Decrypt(www.bytes));
                    // The decrypted array is wrapped as the items field of an object, because
                    // JsonUtility needs an object at the root.
                    ProductsData products = JsonUtility.FromJson<ProductsData>("{\"items\":" + aux + "}");

                    if (products.items.Length < 1)
                    {
                        textPanelState.text = Utilities.getLocalizedMessage("noCOmprasUsuario");
                    }
                    else
                    {
                        bool maxDevices = false;
                        string titulos = "";
                        // Por cada libro...
                        foreach (ProductItem pd in products.items)
                        {
                            // Set when this device already appears among the devices registered
                            // for the order.
                            bool hayChicha = false;
                            // Comprobar si SystemInfo.deviceUniqueIdentifier pertenece a los terminales autorizados
                            foreach (string device in pd.devices)
                            {
                                if (device.Equals(SystemInfo.deviceUniqueIdentifier))
                                {
                                    hayChicha = true;
                                }
                            }

                            // A book is accepted if fewer than four devices are registered or this
                            // device is one of them. Three devices registered passes; four without
                            // this one is rejected.
                            if (pd.devices.Length < 4 || hayChicha)
                            {
                                // Only ISBNs that IdentificadoresAppScript knows are stored; other
                                // purchases are ignored.
                                foreach (string isbn in IdentificadoresAppScript.getIsbns())
                                {

                                    // Si el isbn del libro es de algun cuaderno de Andantino.
                                    if (isbn.Equals(pd.isbn))
                                    {
                                        // The purchase is saved locally before setDevice is sent,
                                        // and the setDevice response is not inspected.
                                        dBManager.saveLibroComprado(pd.isbn, pd.expiration, pd.id_order_detail);
                                        // Unlike delDevice, the setDevice token covers only the
                                        // salt and order detail id, not the device id.
                                        bytes = Encoding.ASCII.GetBytes(salt + pd.id_order_detail);
                                        md5 = System.Security.Cryptography.MD5.Create();
                                        hash = md5.ComputeHash(bytes);
                                        string spasswordd = BitConverter.ToString(hash).Replace("-", "").ToLower();

                                        WWWForm formDevices = new WWWForm();
                                        formDevices.AddField("id_order_detail", pd.id_order_detail);
                                        formDevices.AddField("function", "setDevice");
                                        formDevices.AddField("device", SystemInfo.deviceUniqueIdentifier);
                                        formDevices.AddField("token", spasswordd);


                                        www = new WWW(urlTienda, formDevices);
                                        yield return www;
                                    }
                                }
                            }
                            else
                            {
                                // At the device limit, the title is collected for the message and
                                // any local copy of that product is removed.
                                foreach (string isbn in IdentificadoresAppScript.getIsbns())
                                {
                                    if (isbn.Equals(pd.isbn))
                                    {
                                        Debug.Log("aux.book: " + pd.ToString() + ", aux.isbn: " + pd.isbn);
                                        titulos += "\n" + pd.book;
                                        maxDevices = true;
                                        dBManager.deleteProduct(isbn);

                                    }
                                }
                            }
                        }
                        spinnerPanelState.SetActive(false);
                        if (maxDevices)
                        {
                            // Shows each rejected title on its own line after the heading.
                            textPanelState.text = "Número máximo de activaciones superado: \n" + titulos;
                            textPanelState.fontSize = 45;
                        }
                        else 
                        {
                            textPanelState.text = Utilities.getLocalizedMessage("siComprasUser");
                        }
                    }

                    // Set once getBooksBought succeeds, even when books were rejected for the
                    // device limit.
                    todoOk = true;
                }
            }
            
        }
        // Runs after success or failure alike: two seconds, the update check, two more seconds,
        // then the state panel hides.
        yield return new WaitForSeconds(2f);
        yield return StartCoroutine(checkUpdates());
        yield return new WaitForSeconds(2f);
        userPanelState.SetActive(false);
        if (todoOk)
        {
            CurrentUser loginUser = new CurrentUser();
            // The display name is the text before the first '@'; input without '@' is used whole.
            loginUser.name = userString.Split('@')[0];
            loginUser.email = userString;
            // Stores the password hash, not the typed text, which is why Start later passes hashed
            // true.
            loginUser.pass = spassword;
            loginUser.version = GameState.Instance.ActiveUserLanguaje;
            dBManager.saveUser(loginUser);
            userTxt.text = loginUser.name;

            userPanel.SetActive(false);
        }
    }

    /// <summary>
    /// For each of levels 1 to 6 that is downloaded in the current language, fetches the published
    /// version number and deletes the local book folder when DBManager says it is out of date.
    /// </summary>
    IEnumerator checkUpdates()
    {
        Debug.Log("Version: " + GameState.Instance.ActiveUserLanguaje);
        for (int i = 1; i <= 6; i++)
        {
            if (dBManager.isDownloadedCuaderno(i + "_" + GameState.Instance.ActiveUserLanguaje))
            {
                textPanelState.text = Utilities.getLocalizedMessage("ActualizacionTxt");
                
                //Check for existing cuaderno and version
                string versionFire = "";
                // The response text is later read as a plain integer; text that does not parse
                // throws from int.Parse.
                WWW www = new WWW("https://catalog.example/Andantino/" + GameState.Instance.ActiveUserLanguaje + "/Book" + i + ".json");
                yield return www;

                DBManager updateManager = new DBManager();
                if (www.error == null)
                {
                    // Le pedimos la versión al FireBase
                    versionFire = www.text;
                }
                else
                {
                    // A failed request counts as version 0 for the comparison.
                    versionFire = "0";
                }

                // Si la actual es diferente comprobamos la version de nosotros estamos descargados
                if (updateManager.shouldUpdateCuaderno(i + "_" + GameState.Instance.ActiveUserLanguaje, int.Parse(versionFire)))
                {
                    // The folder persistentDataPath/level_language is deleted recursively, for
                    // example .../2_VAL for level 2.
                    Debug.Log("Tenemos que borrar el libro: " + Application.persistentDataPath + "/" + i + "_" + GameState.Instance.ActiveUserLanguaje);
                    // Borramos los ficheros del libro en los assets
                    System.IO.Directory.Delete(Application.persistentDataPath + "/" + i + "_" + GameState.Instance.ActiveUserLanguaje, true);
                }
            }

        }
        yield return 0;

    }

    // Cuando se pulsa INICIAR SESION en el panel USUARIO
    public void login()
    {
        StartCoroutine(openSession(mail.text, password.text));
    }

    public void salir()
    {
        Application.Quit();
    }

    /// <summary>
    /// Runs every frame: refreshes the shared HasInternet flag that other screens read, and shows a
    /// demo button only for each of the first six ISBNs not purchased.
    /// </summary>
    private void Update()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            GameState.Instance.HasInternet = false;
        }
        else
        {
            GameState.Instance.HasInternet = true;
        }

        for (int i = 0; i < 6; i++)
        {
            if (dBManager.isPurchased(IdentificadoresAppScript.getIsbns()[i]))
            {
                btnsDemo[i].SetActive(false);
            }
            else
            {
                btnsDemo[i].SetActive(true);
            }
        }
    }
    /// <summary>
    /// Counts taps on the hidden reset control across the lifetime of this component.
    /// </summary>
    int deleteNum = 0;
    public void delete()
    {
        deleteNum += 1;

        // Only the sixth and later taps act; the first five do nothing.
        if (deleteNum > 5)
        {

            if (System.IO.Directory.Exists(Application.persistentDataPath))
            {
                txtversion.text = "Borrado, cerrar y abrir";
                // Removes every downloaded book and the local data under persistentDataPath, then
                // quits so the app starts fresh.
                System.IO.Directory.Delete(Application.persistentDataPath, true);
                Application.Quit();
            }
           
            else
            {
                txtversion.text = "Error, borrar a mano: " + Application.persistentDataPath;
            }
        }
    }

    /// <summary>
    /// Treats the string's ASCII bytes as ciphertext and returns the plaintext read back as ASCII.
    /// </summary>
    public string DecryptFile(string textToDecript)
    {

        byte[] bytesToBeDecrypted = System.Text.Encoding.ASCII.GetBytes(textToDecript);
        string responseString = System.Text.Encoding.ASCII.GetString(AES_Decrypt(bytesToBeDecrypted));
        return responseString;
    }

   


    /// <summary>
    /// Decrypts AES in CBC mode with a fixed key and IV and the default padding. Input that does
    /// not match them raises a CryptographicException from the stream.
    /// </summary>
    public byte[] AES_Decrypt(byte[] bytesToBeDecrypted)
    {
        byte[] decryptedBytes = null;

        using (MemoryStream ms = new MemoryStream())
        {
            using (RijndaelManaged AES = new RijndaelManaged())
            {
                // Assigning Key afterwards resets KeySize to the key's actual length; the IV has
                // to be 16 bytes to match the 128-bit block.
                AES.KeySize = 256;
                AES.BlockSize = 128;
                AES.Key = ASCIIEncoding.ASCII.GetBytes("KEY_PLACEHOLDER_");
                AES.IV = ASCIIEncoding.ASCII.GetBytes("IV_PLACEHOLDER__");
                AES.Mode = CipherMode.CBC;
                // In write mode, plaintext flows into ms as ciphertext is written. Close flushes
                // the final block and strips padding, so it must come before reading ms.
                using (var cs = new CryptoStream(ms, AES.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(bytesToBeDecrypted, 0, bytesToBeDecrypted.Length);
                    cs.Close();
                }
                // MemoryStream.ToArray still works after the CryptoStream has closed the stream.
                decryptedBytes = ms.ToArray();
            }
        }

        return decryptedBytes;
    }
}
