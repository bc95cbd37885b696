// Stand-in for the engine's render textures and Graphics, only so PaintToolController compiles; nothing draws.
namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        /// <summary>
        /// Depth buffer and format are ignored here, unlike in Unity.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            return new RenderTexture { width = width, height = height };
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void DrawTexture(Rect screenRect, Texture texture)
        {
        }
    }
}
