using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Downloads the zip of a book or demo, unpacks it under the data folder in a folder named after
/// the book and records the book's catalog version. Runs its coroutines on an object of its own.
/// </summary>
public class DownloadsManager : MonoBehaviour
{
    private static DownloadsManager instance;

    private List<Download> downloads = new List<Download>();
    private Dictionary<Download, Coroutine> coroutines = new Dictionary<Download, Coroutine>();
    private Dictionary<Download, WWW> wwws = new Dictionary<Download, WWW>();

    public static DownloadsManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("DownloadsManager").AddComponent<DownloadsManager>();
            }

            return instance;
        }
    }

    /// <summary>
    /// Starts downloading item.Url. A book already downloading is left as it is; a failed download
    /// of the same book is replaced.
    /// </summary>
    public void StartNewDownload(ItemDescargableScript item)
    {
        Download previous = isDownloadingPack(item);
        if (previous != null)
        {
            if (!previous.downloadError)
            {
                return;
            }
            RemoveItem(previous);
        }

        Download download = new Download();
        download.pack = item;
        download.DownloadProgress = 0;
        download.downloadError = false;
        downloads.Add(download);
        coroutines[download] = StartCoroutine(downloadPack(download));
    }

    /// <summary>
    /// The download of the book item names (by Cuaderno), or null.
    /// </summary>
    public Download isDownloadingPack(ItemDescargableScript item)
    {
        foreach (Download download in downloads)
        {
            if (download.pack.Cuaderno == item.Cuaderno)
            {
                return download;
            }
        }
        return null;
    }

    /// <summary>
    /// Stops the download and forgets it. Null is ignored.
    /// </summary>
    public void RemoveItem(Download download)
    {
        if (download == null)
        {
            return;
        }

        if (coroutines.ContainsKey(download))
        {
            if (coroutines[download] != null)
            {
                StopCoroutine(coroutines[download]);
            }
            coroutines.Remove(download);
        }
        if (wwws.ContainsKey(download))
        {
            wwws[download].Dispose();
            wwws.Remove(download);
        }
        downloads.Remove(download);
    }

    IEnumerator downloadPack(Download download)
    {
        string cuaderno = download.pack.Cuaderno;

        // The version of the book in the catalog, the address AgeSelectorScript.checkUpdates reads.
        string nivel = cuaderno.Split('_')[0];
        WWW catalogo = new WWW("https://catalog.example/Andantino/" + GameState.Instance.ActiveUserLanguaje.Replace("_DEMO", "") + "/Book" + nivel + ".json");

        WWW www = new WWW(download.pack.Url);
        wwws[download] = www;
        while (!www.isDone)
        {
            download.DownloadProgress = www.progress;
            yield return null;
        }

        if (www.error != null)
        {
            Debug.Log("Error descargando " + download.pack.Url + ": " + www.error);
            fail(download);
            yield break;
        }
        download.DownloadProgress = 1;

        yield return catalogo;
        int version = 0;
        if (catalogo.error != null || !int.TryParse(catalogo.text.Trim(), out version))
        {
            version = 0;
        }

        // Unpacked and recorded in one step, so a book on disk always has its version recorded.
        string zip = Application.persistentDataPath + "/" + cuaderno + ".zip";
        string carpeta = Application.persistentDataPath + "/" + cuaderno;
        bool descomprimido = false;
        try
        {
            File.WriteAllBytes(zip, www.bytes);
            Zipit.ExtractZipFile(zip, null, carpeta);
            descomprimido = true;
        }
        catch (Exception e)
        {
            Debug.Log("Error descomprimiendo " + zip + ": " + e.Message);
            if (Directory.Exists(carpeta))
            {
                Directory.Delete(carpeta, true);
            }
        }
        if (File.Exists(zip))
        {
            File.Delete(zip);
        }
        if (!descomprimido)
        {
            fail(download);
            yield break;
        }

        new DBManager().cuadernoDescargado(cuaderno, version);
        Debug.Log("Descargado " + cuaderno + ", version " + version);

        coroutines.Remove(download);
        wwws.Remove(download);
        downloads.Remove(download);
    }

    // The download stays listed, with the error, until RemoveItem.
    private void fail(Download download)
    {
        download.downloadError = true;
        download.DownloadProgress = -1;
        coroutines.Remove(download);
        wwws.Remove(download);
    }
}
