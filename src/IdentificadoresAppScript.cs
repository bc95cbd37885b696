/*
 * Picks the list of six ISBN strings that matches the active language code, using substring tests.
 */
using UnityEngine;

public class IdentificadoresAppScript : MonoBehaviour
{

    public static string[] getIsbns()
    {
        // The "EN" check runs first, so a code that contains "EN" gets this list even if it also
        // contains "VAL".
        if (GameState.Instance.ActiveUserLanguaje.Contains("EN"))
        {
            string[] isbns_en = { "9788491421849",
                                  "9788491421856",
                                  "9788491421863",
                                  "9788491421870",
                                  "9788491421887",
                                  "9788491421894"  };
            return isbns_en;
        }else if (GameState.Instance.ActiveUserLanguaje.Contains("VAL"))
        {
            if (GameState.Instance.ActiveUserLanguaje.Contains("ES"))
            {
                string[] isbns_es = { "9788491421788",
                                  "9788491421795",
                                  "9788491421801",
                                  "9788491421818",
                                  "9788491421825",
                                  "9788491421832"  };
                return isbns_es;
            }
            else
            {
                string[] isbns_es = { "9788490268643",
                                  "9788490268650",
                                  "9788490268667",
                                  "9788490268674",
                                  "9788490268681",
                                  "9788490268698"  };
                return isbns_es;
            }
          
        }

        // Reached by any code that contains neither "EN" nor "VAL", including a plain "ES", so
        // callers must handle null.
        return null;
      
    }

  
}
