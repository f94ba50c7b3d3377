// Stand-ins for the Unity engine's assets: Sprite, Texture, Texture2D, Material, AudioClip, TextAsset.
// Blank placeholders: textures are 100x100, a sprite's rect 8x8 (the size of a small tile of the mansion's 2-pixel grid); nothing is drawn or played.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; internal set; } = 100;
        public int height { get; internal set; } = 100;
    }

    public class Texture2D : Texture
    {
        internal Texture2D()
        {
        }
    }

    public class Sprite : Object
    {
        internal Sprite()
        {
        }

        public Rect rect { get; internal set; } = new Rect(0f, 0f, 8f, 8f);
        public Texture2D texture { get; internal set; } = new Texture2D();
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        internal Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }
    }

    public class AudioClip : Object
    {
        internal AudioClip()
        {
        }

        /// <summary>Seconds of sound: none in a blank clip.</summary>
        public float length { get; internal set; }
    }

    /// <summary>A text file loaded with Resources.Load.</summary>
    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        internal TextAsset() : this("")
        {
        }

        public string text { get; }
    }
}
