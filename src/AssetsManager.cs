/*
 * Singleton component that loads an AssetBundle from a file and passes it to a callback. Instance
 * adds the component to a new GameObject on first use, and its constructor records the instance.
 * loadAssetBundle loads synchronously, waits one frame, then invokes the callback, even with null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine.UI;

public class AssetsManager : MonoBehaviour {

    private static AssetsManager instance;

    public AssetsManager()
    {
        // A second construction logs an error and leaves the first instance stored.
        if (instance != null)
        {
            Debug.LogError("Cannot have two instances of singleton. Self destruction in 3...");
            return;
        }

        instance = this;
    }

    public static AssetsManager Instance
    {
        get
        {
            if (instance == null)
            {
                new GameObject("AssetsManager").AddComponent<AssetsManager>();
                
            }

            return instance;
        }
    }

    public IEnumerator loadAssetBundle(string path, Action<AssetBundle> assetBundle)
    {

        AssetBundle resultBundle = AssetBundle.LoadFromFile(path);
        yield return null;

        if (resultBundle == null)
        {
            Debug.Log("***ATENCION!!! Error cargando el AssetBundle. Ruta: " + path);

        }

        assetBundle(resultBundle);
    }
}
