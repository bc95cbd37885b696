// Stand-in for the 2D Toolkit's sprites and sprite collections (colour, scale and sprite id are kept; nothing is drawn).
using UnityEngine;

public class tk2dSpriteDefinition
{
    public string name;
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public bool premultipliedAlpha;
    public Material material;
    public Material[] materials = new Material[1];
    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

    // The index of the sprite with that name; 0 when there is none, as the toolkit does.
    public int GetSpriteIdByName(string spriteName)
    {
        for (int i = 0; i < spriteDefinitions.Length; i++)
            if (spriteDefinitions[i] != null && spriteDefinitions[i].name == spriteName) return i;
        return 0;
    }
}

public class tk2dSpriteCollectionSize
{
    public static tk2dSpriteCollectionSize ForTk2dCamera() => new tk2dSpriteCollectionSize();
}

public class tk2dBaseSprite : MonoBehaviour
{
    public Color color = Color.white;
    public Vector3 scale = Vector3.one;
    public int spriteId;
    public tk2dSpriteCollectionData Collection;

    public int GetSpriteIdByName(string spriteName) => Collection != null ? Collection.GetSpriteIdByName(spriteName) : 0;

    public void SetSprite(tk2dSpriteCollectionData collection, int newSpriteId)
    {
        Collection = collection;
        spriteId = newSpriteId;
    }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dTiledSprite : tk2dBaseSprite { }

namespace tk2dRuntime
{
    public static class SpriteCollectionGenerator
    {
        // A collection with one sprite covering the texture, on a new "SpriteCollection" object.
        public static tk2dSpriteCollectionData CreateFromTexture(Texture texture, tk2dSpriteCollectionSize size, Rect region, Vector2 anchor)
        {
            var data = new GameObject("SpriteCollection").AddComponent<tk2dSpriteCollectionData>();
            data.material = new Material(Shader.Find("tk2d/BlendVertexColor")) { mainTexture = texture };
            data.materials = new[] { data.material };
            data.spriteDefinitions = new[] { new tk2dSpriteDefinition { name = texture.name } };
            return data;
        }
    }
}

namespace tk2dRuntime.TileMap
{
    // The project only imports this namespace.
    public class TileMapPlaceholder { }
}
