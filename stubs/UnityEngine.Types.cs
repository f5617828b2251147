// Stand-in for the Unity engine (UnityEngine), continued: the value types, maths, randomness and
// the rendering components that the game's scripts call. Nothing is drawn; the values are kept.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public static Vector3 zero = new Vector3(0f, 0f, 0f);
        public static Vector3 one = new Vector3(1f, 1f, 1f);

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static bool operator ==(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return d.x * d.x + d.y * d.y + d.z * d.z < 9.99999944E-11f;
        }

        public static bool operator !=(Vector3 a, Vector3 b)
        {
            return !(a == b);
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return Mathf.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            float distance = Distance(current, target);
            if (distance <= maxDistanceDelta || distance == 0f)
            {
                return target;
            }
            return current + (target - current) * (maxDistanceDelta / distance);
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity = new Quaternion();

        public static Quaternion Euler(float x, float y, float z)
        {
            // Always returns the same empty rotation, whatever angles are given; Unity builds the
            // rotation from the Euler angles.
            return new Quaternion();
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public static Color white = new Color(1f, 1f, 1f);

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public override bool Equals(object other)
        {
            return other is Color c && c.r == r && c.g == g && c.b == b && c.a == a;
        }

        public override int GetHashCode()
        {
            return (r, g, b, a).GetHashCode();
        }
    }

    public static class ColorUtility
    {
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 1f);
            string hex = htmlString.TrimStart('#');
            // Only "#RRGGBB" and "#RRGGBBAA" are accepted here. Unity also takes "#RGB", "#RGBA"
            // and named colours such as "red".
            if (!htmlString.StartsWith("#") || (hex.Length != 6 && hex.Length != 8)
                || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint value))
            {
                return false;
            }
            if (hex.Length == 6)
            {
                value = (value << 8) | 0xFF;
            }
            color = new Color((value >> 24) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
            return true;
        }
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;

        public static int Max(int a, int b) { return Math.Max(a, b); }
        public static int Min(int a, int b) { return Math.Min(a, b); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Floor(float f) { return (float) Math.Floor(f); }
        public static int FloorToInt(float f) { return (int) Math.Floor(f); }
        public static float Sqrt(float f) { return (float) Math.Sqrt(f); }
        public static float Pow(float f, float p) { return (float) Math.Pow(f, p); }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed)
        {
            // A seed gives System.Random's sequence, not Unity's, so seeded runs do not reproduce
            // the numbers Unity would give.
            random = new System.Random(seed);
        }

        /// <summary>Ints: the maximum is excluded.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive <= minInclusive ? minInclusive : random.Next(minInclusive, maxExclusive);
        }

        /// <summary>Floats: both ends included.</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (float) random.NextDouble() * (maxInclusive - minInclusive);
        }
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class Mesh : Object
    {
        public Color[] colors = new Color[0];
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        Material instance;

        /// <summary>As in Unity, reading it gives this renderer its own material.</summary>
        public Material material
        {
            get { return instance ??= new Material(); }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        Mesh instance;

        /// <summary>As in Unity, reading it gives this object its own mesh.</summary>
        public Mesh mesh
        {
            get { return instance ??= new Mesh(); }
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                // Returns the first enabled camera among Engine.Objects. Unity's Camera.main also
                // requires the "MainCamera" tag.
                foreach (GameObject go in Engine.Objects)
                {
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        readonly Dictionary<string, int> integers = new Dictionary<string, int>();
        readonly List<string> triggers = new List<string>();

        public void SetTrigger(string name)
        {
            // Parameters are only stored here, and no animation state runs, so nothing reacts to
            // them as it would in Unity's Animator.
            triggers.Add(name);
        }

        public void SetInteger(string name, int value)
        {
            integers[name] = value;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class InputField : Behaviour
    {
        public Text textComponent;

        /// <summary>Shows in the field's Text, as the typed text does.</summary>
        public string text
        {
            // Reading or writing throws here when no textComponent is set. Unity's InputField
            // keeps the text itself.
            get { return textComponent.text; }
            set { textComponent.text = value; }
        }
    }
}
