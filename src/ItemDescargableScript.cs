/// <summary>
/// A book or demo to download. A plain class: the download panel makes it with new and tests it
/// against null, which a MonoBehaviour made with new would not pass in the engine.
/// </summary>
public class ItemDescargableScript
{
    // Folder name of the book under the data folder, e.g. "1_VAL" or "1_VAL_DEMO".
    public string Cuaderno;
    public int Estado;
    public float Progreso;
    public string Url;
}
