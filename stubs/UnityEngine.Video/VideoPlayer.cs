// Stand-in for the engine's video player: an empty component, so scripts that import UnityEngine.Video compile.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
    }
}
