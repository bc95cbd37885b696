/*
 * Controls the download panel for the level in GameState.Instance.ActiveUserAge. OnEnable labels
 * it from the sign-in and purchase state and shows the level's image from
 * AgeSelectorScript.selectedImages. descargar and descargarDemo either open the viewer for a book
 * already downloaded or queue an ItemDescargableScript with DownloadsManager. Update polls that
 * item every frame to show its progress or an error, and relabels the buttons once the book is
 * recorded as downloaded.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class panelDescargasScript : MonoBehaviour {
	public GameObject gameObjectLogin;
	public GameObject gameObjectDemo;

	public GameObject panelDescargando;

	public Text descrpLogin, loginBtn, descrpComprar, comprarBtn, descrpDemo, demoBtn,title, btnCancelar, percentTxt, panelNoIternetTxt;

	public Button demoBtnImg;

	public GameObject descarga;

	public GameObject panelNoIternet;

	public Sprite btnImgDescarga, btnImgNormal;

	public RawImage imgSiringa;

	DBManager dBManager;
	ItemDescargableScript itemDescarga;

	/// <summary>
	/// Suffix of the last download started, empty or _DEMO, so Update checks the matching database
	/// key. It is cleared on every enable.
	/// </summary>
	string demo = "";

	public AgeSelectorScript forImages;


	/// <summary>
	/// Runs each time AgeSelectorScript activates the panel, after it has set ActiveUserAge.
	/// </summary>
	void OnEnable () {
        Debug.Log("OnEnable panelDescargasScript");
        demo = "";
		panelDescargando.SetActive (false);

		// VAL and EN use one title and every other language the other, followed by the level
		// number.
		if (GameState.Instance.ActiveUserLanguaje.Contains ("VAL") || GameState.Instance.ActiveUserLanguaje.Contains ("EN")) {
			title.text = "Andantino "+GameState.Instance.ActiveUserAge;
		} else {
			title.text = "Tutti crescendo "+GameState.Instance.ActiveUserAge;
		}
		btnCancelar.text = Utilities.getLocalizedMessage ("cancelar");

		dBManager = new DBManager ();

		// The level is 1-based, so level 2 shows entry 1.
		imgSiringa.texture = forImages.selectedImages[GameState.Instance.ActiveUserAge-1];

		if (dBManager.getCurrentUser() != null)
        {
			// A signed-in user never sees the login block; the demo block shows only while the
			// book is unpurchased.
			gameObjectLogin.SetActive(false);

            // Si el usuario ya ha comprado
			if (dBManager.isPurchased(IdentificadoresAppScript.getIsbns()[GameState.Instance.ActiveUserAge-1]))
            {
				descrpComprar.text = Utilities.getLocalizedMessage("descargar");
				comprarBtn.text = Utilities.getLocalizedMessage ("descargar");



				gameObjectDemo.SetActive (false);
            } 
            else 
            {
				gameObjectDemo.SetActive (true);

				descrpComprar.text = "Hay que comprar";
				comprarBtn.text = Utilities.getLocalizedMessage ("comprarBtn");



                // Caso Demo ya descargada!!!!! -----------------------------------------------
				if(dBManager.isDownloadedCuaderno(GameState.Instance.ActiveUserAge + "_" + GameState.Instance.ActiveUserLanguaje + "_DEMO"))
                {
					demoBtn.text = Utilities.getLocalizedMessage ("ver_demo");
					demoBtnImg.image.sprite = btnImgNormal;
                }
				else
                {
                    // Caso Demo por descargar!!!!! -----------------------------------------------
					demoBtn.text = Utilities.getLocalizedMessage ("descargar_demo");
					demoBtnImg.image.sprite = btnImgDescarga;
                }
            }
        }
        //No está logeado
        else 
        {
			loginBtn.text = Utilities.getLocalizedMessage ("conectar");
			descrpLogin.text = Utilities.getLocalizedMessage ("conectarDescr");

			descrpComprar.text = "Hay que comprar";
			comprarBtn.text = Utilities.getLocalizedMessage("comprarBtn");

			gameObjectLogin.SetActive (true);


			descrpDemo.text = Utilities.getLocalizedMessage ("probar");
			gameObjectDemo.SetActive (true);

			// Demo keys append _DEMO to level and language; level 2 in VAL checks 2_VAL_DEMO.
			if(dBManager.isDownloadedCuaderno(GameState.Instance.ActiveUserAge + "_" + GameState.Instance.ActiveUserLanguaje + "_DEMO"))
            {
                // Caso Demo ya descargada!!!!! -----------------------------------------------
				demoBtn.text = Utilities.getLocalizedMessage ("ver_demo");
				demoBtnImg.image.sprite = btnImgNormal;
            }
            else 
            {
                // Caso Demo por descargar!!!!! -----------------------------------------------
				demoBtn.text = Utilities.getLocalizedMessage("descargar_demo");
				demoBtnImg.image.sprite = btnImgDescarga;
            }

        }
		panelNoIternet.SetActive (false);
		panelNoIternetTxt.text = Utilities.getLocalizedMessage ("no_internet");
		descarga.SetActive (false);
		percentTxt.text = "";

    }

	public void close()
    {
		if (itemDescarga != null) {
			// Cancels the tracked download through DownloadsManager before the panel hides.
			DownloadsManager.Instance.RemoveItem(DownloadsManager.Instance.isDownloadingPack(itemDescarga));
		}
		gameObject.SetActive (false);
    }

	public void descargarDemo()
    {
        // Comprobamos si ya esta descargado el libro:
		if(dBManager.isDownloadedCuaderno(GameState.Instance.ActiveUserAge + "_" + GameState.Instance.ActiveUserLanguaje + "_DEMO"))
        {
			// The viewer loads the demo through the suffixed shared language;
			// AgeSelectorScript.Start strips the suffix again.
			GameState.Instance.ActiveUserLanguaje = GameState.Instance.ActiveUserLanguaje + "_DEMO";

			GameState.Instance.ActiveUserUnit = 0;
			GameState.Instance.CurrentPageBookSelected = 0;
			SceneManager.LoadScene("PrinvipalViewerScene");
        }
        else
        {

			// HasInternet is refreshed every frame by AgeSelectorScript.Update.
			if(!GameState.Instance.HasInternet)
			{
				panelNoIternet.SetActive (true);
			} 
			else 
			{
				panelNoIternet.SetActive (false);

				panelDescargando.SetActive (true);

				// A new item starts at state 0 and progress 0, and its Cuaderno key is what Update
				// and the database compare.
				itemDescarga = new ItemDescargableScript ();
				itemDescarga.Cuaderno = GameState.Instance.ActiveUserAge + "_" + GameState.Instance.ActiveUserLanguaje + "_DEMO";
				itemDescarga.Estado = 0;
				itemDescarga.Progreso = 0.0f;

				itemDescarga.Url = "https://s3-eu-west-1.amazonaws.com/example-publisher/andantino/" + GameState.Instance.ActiveUserAge + "_" + GameState.Instance.ActiveUserLanguaje+ "_DEMO.zip";
				// Makes Update look for the demo key once the download is recorded.
				demo = "_DEMO";

				DownloadsManager.Instance.StartNewDownload (itemDescarga);
			}
        }
    }

	public void descargar()
    {

        // Comprobamos si ya esta descargado el libro:
        if (dBManager.isDownloadedCuaderno(GameState.Instance.ActiveUserAge + "_" + GameState.Instance.ActiveUserLanguaje) && dBManager.isPurchased(IdentificadoresAppScript.getIsbns()[GameState.Instance.ActiveUserAge - 1]))
        {
            // Reached only when the full book is both downloaded and purchased.
            GameState.Instance.ActiveUserUnit = 0;
            GameState.Instance.CurrentPageBookSelected = 0;
            SceneManager.LoadScene("PrinvipalViewerScene");
        }
        else
        {
            // Comprobamos si tiene internet
            if (!GameState.Instance.HasInternet)
            {
                panelNoIternet.SetActive(true);
            }
            else
            {

				
                // A user who is not signed in, or whose book is not purchased, is sent to the
                // store page in the browser instead of downloading.
                panelNoIternet.SetActive(false);

                // Comprobamos si está logeado: Abrir la tienda
                if (dBManager.getCurrentUser() == null || !dBManager.isPurchased(IdentificadoresAppScript.getIsbns()[GameState.Instance.ActiveUserAge - 1]))
                {
										
					Application.OpenURL("https://store.example/educacio/module/activitatsdigitals/ActivitatsDigitals?module_action=list");
                }
                else
                {

					panelDescargando.SetActive(true);

					itemDescarga = new ItemDescargableScript();
					itemDescarga.Cuaderno = GameState.Instance.ActiveUserAge + "_" + GameState.Instance.ActiveUserLanguaje;
					itemDescarga.Estado = 0;
					itemDescarga.Progreso = 0.0f;

					// The archive name carries a _TABLET suffix, but the stored Cuaderno key has
					// none.
					itemDescarga.Url = "https://s3-eu-west-1.amazonaws.com/example-publisher/andantino/" + GameState.Instance.ActiveUserAge + "_" + GameState.Instance.ActiveUserLanguaje + "_TABLET.zip";

					demo = "";

					DownloadsManager.Instance.StartNewDownload(itemDescarga);
				}
            }
        }
    }
        
	private void Update () {
		Download item = null;
		if(itemDescarga!=null){
			// Looked up afresh every frame, because DownloadsManager owns the download's progress
			// and error state.
			item = DownloadsManager.Instance.isDownloadingPack(itemDescarga);
		}
		if (item != null) {
			// Progress -1 floors to -1 and fails this test, falling to the error branch below.
			if (item.pack.Cuaderno == itemDescarga.Cuaderno && Mathf.Floor (item.DownloadProgress) >= 0) {
				// Losing connectivity during a download shows the error panel and skips the
				// progress update for this frame.
				if(Application.internetReachability == NetworkReachability.NotReachable){
					descarga.SetActive(false);
					panelNoIternet.SetActive (true);
					panelNoIternetTxt.text = Utilities.getLocalizedMessage("err_descarga");
					percentTxt.text = "Error";
					panelDescargando.SetActive(false);
					return;
				}
				panelNoIternet.SetActive (false);
				descarga.SetActive (true);
				// Progress is a 0 to 1 fraction; 0.437 shows as 43 %.
				percentTxt.text = Mathf.Floor(item.DownloadProgress*100) +" %";
				percentTxt.gameObject.SetActive (true);
				panelDescargando.SetActive (true);
			} else if (item.DownloadProgress == -1 || item.downloadError) {
				descarga.SetActive (false);
				panelNoIternet.SetActive (true);
				panelNoIternetTxt.text = Utilities.getLocalizedMessage ("err_descarga");
				percentTxt.text = "Error";
				panelDescargando.SetActive (false);
			} else {
				descarga.SetActive (false);
			}
		} else {
			// Si no esta en descarga pero ya está descargado actualizar botones
			if(dBManager.isDownloadedCuaderno(GameState.Instance.ActiveUserAge + "_" + GameState.Instance.ActiveUserLanguaje + demo))
            {
				// Once the database records the book under the current suffix, the progress
				// display is hidden.
				descarga.SetActive (false);
				panelDescargando.SetActive (false);
				percentTxt.gameObject.SetActive (false);
				// A purchased full book gets the go label; a demo gets its button switched to
				// view.
				if (demo.Equals ("") && dBManager.isPurchased (IdentificadoresAppScript.getIsbns () [GameState.Instance.ActiveUserAge - 1])) {
					comprarBtn.text = Utilities.getLocalizedMessage ("ir");
				} else {
					demoBtn.text = Utilities.getLocalizedMessage ("ver_demo");
					demoBtnImg.image.sprite = btnImgNormal;
				}
			}
		}
	}
}
