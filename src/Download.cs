/// <summary>
/// A download in progress of DownloadsManager. DownloadProgress goes from 0 to 1, and is -1 with
/// downloadError set when the download failed.
/// </summary>
public class Download
{
    public ItemDescargableScript pack;
    public float DownloadProgress;
    public bool downloadError;
}
