// Stand-in for the 2D Toolkit's camera, camera anchor and platform setting.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
    // The first tk2dCamera on an active object.
    public static tk2dCamera Instance
    {
        get
        {
            foreach (var g in EngineHost.Objects)
            {
                var cam = g.GetComponent<tk2dCamera>();
                if (cam != null && g.activeInHierarchy) return cam;
            }
            return null;
        }
    }
}

public class tk2dCameraAnchor : MonoBehaviour
{
    public Camera AnchorCamera { get; set; }
}

public static class tk2dSystem
{
    public static string CurrentPlatform { get; set; } = "";
}
