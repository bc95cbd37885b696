// Stand-in for the engine's Resources and TextAsset: files under <app folder>/Resources.
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset(byte[] data) { this.data = data; }
        public string text => Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string full = Path.Combine(System.AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
            // Types other than TextAsset give null here; Unity loads them as well.
            if (typeof(T) != typeof(TextAsset) || !Directory.Exists(dir)) return null;
            foreach (var f in Directory.GetFiles(dir, stem + ".*"))
                if (Path.GetFileNameWithoutExtension(f) == stem)
                    return (T)(Object)new TextAsset(File.ReadAllBytes(f)) { name = stem };
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }
}
