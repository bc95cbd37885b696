using UnityEngine;

public class Utilities
{
    // Rows of Resources/textos.txt: key, Spanish, Valencian and English, separated by tabs.
    private static string[] textos;

    /// <summary>
    /// Returns the text of key in the language of the current edition: a code containing "EN" is
    /// English, one containing "VAL" but not "ES" is Valencian, any other is Spanish. An unknown key
    /// is logged and returned as it is.
    /// </summary>
    public static string getLocalizedMessage(string key)
    {
        if (textos == null)
        {
            textos = Resources.Load<TextAsset>("textos").text.Split('\n');
        }

        string languaje = GameState.Instance.ActiveUserLanguaje;
        int columna = 1;
        if (languaje.Contains("EN"))
        {
            columna = 3;
        }
        else if (languaje.Contains("VAL") && !languaje.Contains("ES"))
        {
            columna = 2;
        }

        foreach (string linea in textos)
        {
            string[] campos = linea.TrimEnd('\r').Split('\t');
            if (campos.Length > columna && campos[0].Equals(key))
            {
                return campos[columna];
            }
        }

        Debug.LogWarning("Texto no encontrado: " + key);
        return key;
    }
}
