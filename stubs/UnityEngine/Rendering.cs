// Stand-in for Unity's rendering types (UnityEngine.Renderer, SpriteRenderer, Sprite, Texture,
// Material, TextMesh, TrailRenderer, ParticleSystem, Camera, Gradient, AnimationCurve): they hold
// their state and draw nothing. Camera projects with a perspective over Screen.width/height.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear }

    public class Texture : Object
    {
        public FilterMode filterMode = FilterMode.Bilinear;
    }

    public sealed class RenderTexture : Texture { }

    public static class Graphics
    {
        /// <summary>
        /// Blit does nothing in this stub, so dest keeps its contents; Unity copies source into
        /// dest through a shader.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Find returns a new Shader with the asked name for any name, even one that no shader has,
        /// and each call gives a different object; Unity returns null when it finds no shader of
        /// that name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }

        // Not Unity API in this form: a blank sprite of the given size, for placeholder art.
        public static Sprite Create(Rect rect, float pixelsPerUnit)
        {
            return new Sprite { rect = rect, pixelsPerUnit = pixelsPerUnit };
        }
    }

    public class Material : Object
    {
        Dictionary<string, object> properties = new Dictionary<string, object>();

        public Shader shader { get; set; }

        public Vector2 mainTextureOffset { get; set; }

        public void SetFloat(string name, float value) { properties[name] = value; }

        public float GetFloat(string name)
        {
            object value;
            return properties.TryGetValue(name, out value) && value is float ? (float)value : 0f;
        }

        public void SetTexture(string name, Texture value) { properties[name] = value; }

        internal Material Copy()
        {
            Material copy = (Material)CloneAsset();
            copy.properties = new Dictionary<string, object>(properties);
            return copy;
        }
    }

    public class Renderer : Component
    {
        Material sharedMaterial;
        [NonSerialized] bool ownMaterial;

        public bool enabled = true;
        public int sortingOrder;
        public int sortingLayerID;
        public string sortingLayerName = "Default";

        // As in Unity, the first read gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!ownMaterial) { sharedMaterial = sharedMaterial == null ? new Material() : sharedMaterial.Copy(); ownMaterial = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownMaterial = true; }
        }
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        // The sprite's world-space box: its size in units times the object's scale.
        public Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds { center = transform.position };
                Vector3 scale = transform.lossyScale;
                // Unlike Unity, where bounds is the world-space axis-aligned box of the drawn
                // sprite and so follows its pivot and rotation, this box is always centred on the
                // transform's position and ignores rotation: a 100 by 50 pixel sprite at 100
                // pixels per unit with scale (2, -1) gives extents (1, 0.25, 0).
                Vector3 half = new Vector3(sprite.rect.width * Mathf.Abs(scale.x), sprite.rect.height * Mathf.Abs(scale.y), 0f) / (2f * sprite.pixelsPerUnit);
                return new Bounds { center = transform.position, extents = half };
            }
        }
    }

    public sealed class TrailRenderer : Renderer
    {
        public float startWidth = 1f;
        public float endWidth = 1f;
    }

    public sealed class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public float characterSize = 1f;
        public int fontSize;
    }

    public sealed class ParticleSystem : Component
    {
        public Color startColor = Color.white;
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public Rect rect = new Rect(0, 0, 1, 1);
        public float depth;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in World.objects)
                {
                    if (go.destroyed || !go.InScene || !go.activeInHierarchy || go.tag != "MainCamera") continue;
                    Camera cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabledValue) return cam;
                }
                return null;
            }
        }

        public Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
            set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }

        float HalfHeightAt(float depth) { return depth * Mathf.Sin(fieldOfView * Mathf.Deg2Rad / 2f) / Mathf.Cos(fieldOfView * Mathf.Deg2Rad / 2f); }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = HalfHeightAt(local.z);
            float aspect = r.width / r.height;
            return new Vector3(r.x + (local.x / (2f * halfHeight * aspect) + 0.5f) * r.width,
                               r.y + (local.y / (2f * halfHeight) + 0.5f) * r.height, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect r = pixelRect;
            float halfHeight = HalfHeightAt(position.z);
            float aspect = r.width / r.height;
            Vector3 local = new Vector3(((position.x - r.x) / r.width - 0.5f) * 2f * halfHeight * aspect,
                                        ((position.y - r.y) / r.height - 0.5f) * 2f * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color c = Blend(colorKeys.Length, i => colorKeys[i].time, i => colorKeys[i].color, time);
            Color a = Blend(alphaKeys.Length, i => alphaKeys[i].time, i => new Color(0, 0, 0, alphaKeys[i].alpha), time);
            return new Color(c.r, c.g, c.b, a.a);
        }

        static Color Blend(int count, Func<int, float> timeOf, Func<int, Color> valueOf, float t)
        {
            if (count == 0) return Color.white;
            if (t <= timeOf(0)) return valueOf(0);
            for (int i = 1; i < count; i++)
                if (t <= timeOf(i))
                    return Color.Lerp(valueOf(i - 1), valueOf(i), (t - timeOf(i - 1)) / (timeOf(i) - timeOf(i - 1)));
            return valueOf(count - 1);
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve() { keys = new Keyframe[0]; }

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        // Hermite interpolation between the keys; clamped outside them.
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (time > b.time) continue;
                float dt = b.time - a.time;
                if (dt <= 0f) return b.value;
                float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
                return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent
                     + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
            }
            return keys[keys.Length - 1].value;
        }
    }
}
