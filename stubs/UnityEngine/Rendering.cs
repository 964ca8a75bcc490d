// Stand-in for the Unity engine (outside code): textures, sprites, cameras, canvases and other
// rendering parts. Nothing is drawn; they hold their values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        private byte[] _data = new byte[0];

        public Texture2D() : this(1, 1)
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
        }

        /// <summary>Keeps the encoded bytes; PNG and JPEG sizes are read from their headers.</summary>
        public bool LoadImage(byte[] data)
        {
            // No pixels are decoded, and any non-empty array returns true. If no PNG or JPEG size
            // header is found, the old width and height are kept. Unity instead returns false for
            // data it cannot decode.
            _data = data ?? new byte[0];
            if (_data.Length > 24 && _data[0] == 0x89 && _data[1] == (byte)'P')
            {
                width = (_data[16] << 24) | (_data[17] << 16) | (_data[18] << 8) | _data[19];
                height = (_data[20] << 24) | (_data[21] << 16) | (_data[22] << 8) | _data[23];
                return true;
            }
            for (int i = 2; i + 9 < _data.Length && _data.Length > 2 && _data[0] == 0xFF && _data[1] == 0xD8;)
            {
                if (_data[i] != 0xFF) break;
                byte marker = _data[i + 1];
                int length = (_data[i + 2] << 8) | _data[i + 3];
                if (marker == 0xC0 || marker == 0xC2)
                {
                    height = (_data[i + 5] << 8) | _data[i + 6];
                    width = (_data[i + 7] << 8) | _data[i + 8];
                    return true;
                }
                i += 2 + length;
            }
            return _data.Length > 0;
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }

        /// <summary>
        /// Returns the bytes last given to LoadImage unchanged, whatever their format, where Unity
        /// encodes the texture's pixels. ReadPixels and Apply never change these bytes.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            return _data.Length > 0 ? _data : PlaceholderImage;
        }

        /// <summary>
        /// Gives the same bytes as EncodeToPNG, not JPEG data as in Unity, and the quality argument
        /// is ignored.
        /// </summary>
        public byte[] EncodeToJPG()
        {
            return EncodeToPNG();
        }

        public byte[] EncodeToJPG(int quality)
        {
            return EncodeToPNG();
        }

        /// <summary>A 1x1 transparent PNG: what a blank screenshot or placeholder encodes to.</summary>
        internal static readonly byte[] PlaceholderImage = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) : this(width, height, depth)
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        /// <summary>
        /// Always divides by 100, whatever pixelsPerUnit is, and stays centred on the origin. Unity
        /// uses pixelsPerUnit and offsets the bounds by the pivot.
        /// </summary>
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0)); } }

        public Sprite()
        {
            texture = new Texture2D(1, 1);
            rect = new Rect(0, 0, 1, 1);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), name = texture != null ? texture.name : "" };
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            var sprite = Create(texture, rect, pivot);
            sprite.pixelsPerUnit = pixelsPerUnit;
            return sprite;
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, where Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            _properties = new Dictionary<string, object>(source._properties);
        }

        public Material()
        {
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string name, Color value) { _properties[name] = value; }
        public Color GetColor(string name) { return _properties.TryGetValue(name, out object v) ? (Color)v : Color.white; }
        public void SetVector(string name, Vector4 value) { _properties[name] = value; }
        public void SetFloat(string name, float value) { _properties[name] = value; }
        public float GetFloat(string name) { return _properties.TryGetValue(name, out object v) ? (float)v : 0f; }
        public void SetTexture(string name, Texture value) { _properties[name] = value; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; } = new Material();
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Bounds bounds { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        private Sprite _sprite;

        public Sprite sprite
        {
            get { return _sprite; }
            set
            {
                _sprite = value;
                if (value != null) bounds = new Bounds(transform != null ? transform.position : Vector3.zero, value.bounds.size);
            }
        }

        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    var camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled) return camera;
                }
                return null;
            }
        }

        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public RenderTexture targetTexture { get; set; }
        private Rect? _pixelRect;
        public Rect pixelRect { get { return _pixelRect ?? new Rect(0, 0, Screen.width, Screen.height); } set { _pixelRect = value; } }
        public float depth { get; set; }

        /// <summary>
        /// Draws nothing, so a targetTexture keeps whatever it held.
        /// </summary>
        public void Render()
        {
        }
    }

    public sealed class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        /// <summary>The last state that the code asked to play or cross-fade to (a stand-in record).</summary>
        public string CurrentState { get; private set; }

        public float speed { get; set; } = 1f;

        public void Play(string stateName) { CurrentState = stateName; }
        public void Play(string stateName, int layer, float normalizedTime) { CurrentState = stateName; }
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) { CurrentState = stateName; }
        public void SetFloat(string name, float value) { _parameters[name] = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? new Keyframe[0];
        }

        public AnimationCurve() : this(new Keyframe[0])
        {
        }

        public int length { get { return keys.Length; } }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        /// <summary>
        /// Gives the same straight line as Linear, not Unity's smoothed ease-in and ease-out.
        /// </summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return Linear(timeStart, valueStart, timeEnd, valueEnd);
        }

        /// <summary>Piecewise-linear between the keys.</summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    var a = keys[i - 1];
                    var b = keys[i];
                    return Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }
}
