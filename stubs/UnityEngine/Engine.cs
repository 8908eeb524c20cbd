// A stand-in for the Unity engine: the members that src/ calls, in Unity's names, and what the
// example needs to do the engine's part. It renders nothing; where the engine would show something
// that no member reads back, it writes one line saying so.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
    public class Object
    {
        public string name = "";
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
        }

        public bool activeSelf { get; private set; } = true;
        /// <summary>
        /// The Transform added by the constructor is always the one returned; a RectTransform added
        /// later is a second component here, while Unity replaces the Transform with it.
        /// </summary>
        public Transform transform => (Transform)components[0];

        /// <summary>
        /// Unlike Unity, adding a component calls no Awake or OnEnable on it here.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);

        // As the engine does, a change of state calls OnEnable or OnDisable on the components.
        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            SendMessage(value ? "OnEnable" : "OnDisable");
        }

        // Calls the method of that name on every component that has one, public or not.
        public void SendMessage(string methodName)
        {
            // A component with no method of that name is skipped silently, where Unity's default
            // options log an error for a message with no receiver.
            foreach (Component component in components)
            {
                component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    ?.Invoke(component, null);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component { }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public enum Space { World, Self }

    // Unity's axes: x right, y up, z forward.
    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 forward => rotation * new Vector3(0, 0, 1);
        public Vector3 right => rotation * new Vector3(1, 0, 0);

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }

        public void Translate(Vector3 translation, Space relativeTo) =>
            position += relativeTo == Space.Self ? rotation * translation : translation;

        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin, anchorMax, offsetMin, offsetMax;

        // The parent here is the screen: the anchors take their share of it and the offsets add to that.
        public Rect rect => new Rect
        {
            width = (anchorMax.x - anchorMin.x) * Screen.width + offsetMax.x - offsetMin.x,
            height = (anchorMax.y - anchorMin.y) * Screen.height + offsetMax.y - offsetMin.y
        };
    }

    public struct Rect
    {
        public float width, height;
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);
        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 zero => new Vector3(0, 0, 0);

        public static float Distance(Vector3 a, Vector3 b) => N.Vector3.Distance(a, b);
        public static Vector3 operator +(Vector3 a, Vector3 b) => N.Vector3.Add(a, b);
        public static Vector3 operator -(Vector3 a, Vector3 b) => N.Vector3.Subtract(a, b);
        public static Vector3 operator *(Vector3 a, float d) => N.Vector3.Multiply(a, d);
        public static implicit operator N.Vector3(Vector3 v) => new N.Vector3(v.x, v.y, v.z);
        public static implicit operator Vector3(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        private N.Quaternion value;

        private Quaternion(N.Quaternion value) => this.value = value;

        public static Quaternion identity => new Quaternion(N.Quaternion.Identity);

        public static Quaternion AngleAxis(float angle, Vector3 axis) =>
            new Quaternion(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis), angle * MathF.PI / 180));

        // Keeps world up; looking straight up or down, where world up gives no right axis, x is right.
        public static Quaternion LookRotation(Vector3 forward)
        {
            N.Vector3 f = N.Vector3.Normalize(forward), r = N.Vector3.Cross(N.Vector3.UnitY, f);
            r = r.LengthSquared() < 1e-12f ? N.Vector3.UnitX : N.Vector3.Normalize(r);
            N.Vector3 u = N.Vector3.Cross(f, r);
            return new Quaternion(N.Quaternion.CreateFromRotationMatrix(
                new N.Matrix4x4(r.X, r.Y, r.Z, 0, u.X, u.Y, u.Z, 0, f.X, f.Y, f.Z, 0, 0, 0, 0, 1)));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.value * b.value);
        public static Vector3 operator *(Quaternion q, Vector3 v) => N.Vector3.Transform(v, q.value);
        public override string ToString() => $"({value.X:F3}, {value.Y:F3}, {value.Z:F3}, {value.W:F3})";
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color blue => new Color(0, 0, 1);
        public static Color operator +(Color x, Color y) => new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public class Camera : Component
    {
        public int cullingMask = -1;
        public Color backgroundColor;
    }

    // What the user does, set by the engine's part (the example) for each frame.
    public static class Input
    {
        public static readonly HashSet<int> mouseButtonsHeld = new HashSet<int>();
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition;

        public static bool GetMouseButton(int button) => mouseButtonsHeld.Contains(button);
        /// <summary>
        /// An unknown axis name reads 0 here, where Unity throws an ArgumentException for an axis
        /// that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Screen
    {
        public static int width, height;

        /// <summary>
        /// The new size takes effect at once and fullscreen is ignored; Unity applies a resolution
        /// change only when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Mathf
    {
        public static bool Approximately(float a, float b) =>
            Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8);

        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Clamp(float value, float min, float max) => Math.Min(Math.Max(value, min), max);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Gizmos
    {
        public static Color color;

        public static void DrawWireMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale) =>
            Console.WriteLine($"Gizmos: wire mesh of {mesh.vertexCount} vertices at {position}, rotation {rotation}, scale {scale}, in {color}");
    }

    public class Mesh : Object
    {
        private Vector3[] vertexArray = new Vector3[0];
        public Rendering.IndexFormat indexFormat = Rendering.IndexFormat.UInt16;

        // As in the engine, 16-bit indices reach 65535 vertices at most; more are refused.
        public Vector3[] vertices
        {
            get => vertexArray;
            set
            {
                if (indexFormat == Rendering.IndexFormat.UInt16 && value.Length > 65535)
                    Debug.LogError($"Mesh.vertices: {value.Length} vertices are too many for 16-bit indices");
                else vertexArray = value;
            }
        }
        /// <summary>
        /// These plain fields take any array as given, unlike Unity, which checks triangles against
        /// the vertex count and refuses colors whose length differs from the vertices'.
        /// </summary>
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public BoneWeight[] boneWeights = new BoneWeight[0];
        public Matrix4x4[] bindposes = new Matrix4x4[0];

        public int vertexCount => vertices.Length;

        // No normals are kept: nothing here renders.
        public void RecalculateNormals() { }
    }

    public struct BoneWeight
    {
        public int boneIndex0;
        public float weight0;
    }

    // Only carried from mesh to mesh here.
    public struct Matrix4x4 { }

    public class MeshFilter : Component
    {
        /// <summary>
        /// One field serves as both mesh and sharedMesh, whereas Unity's mesh getter gives the
        /// object its own copy of the shared mesh on first use.
        /// </summary>
        public Mesh mesh;
        public Mesh sharedMesh => mesh;
    }

    public class SkinnedMeshRenderer : Component
    {
        public Mesh sharedMesh;
    }

    public class AnimationClip : Object { }

    public class Animation : Component
    {
        private readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        private string playing;

        public void AddClip(AnimationClip clip, string newName) => clips[newName] = clip;
        /// <summary>
        /// No clip time passes here, so the last clip played counts as playing for good; Unity
        /// stops a finished clip that does not loop.
        /// </summary>
        public bool IsPlaying(string name) => playing == name;

        public bool Play(string animation)
        {
            if (!clips.ContainsKey(animation)) return false;
            playing = animation;
            Console.WriteLine($"Animation: plays {animation} from its start");
            return true;
        }
    }

    public class Animator : Component { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
        public int order;
    }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) { }
    }

    public class ExecuteInEditMode : Attribute { }
}

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16, UInt32 }
}
