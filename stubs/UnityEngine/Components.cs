// Stand-in for the Unity engine: the built-in components as plain data, with no renderer, physics or audio device.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's built-in components as plain data: bounds come from the transform, forces are only
    /// recorded and audio timing follows the simulated clock.
    /// </summary>
    public class Collider : Component
    {
        public bool enabled = true;
        /// <summary>World bounds; empty when the collider is disabled or its object inactive, as in Unity.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy) return new Bounds(Vector3.zero, Vector3.zero);
                Vector3 s = Vector3.Scale(size, transform.lossyScale);
                // The size is only scaled, never rotated, so a turned box keeps its unrotated
                // extents, whereas Unity's bounds enclose the rotated box.
                return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials = new Material[0];
        /// <summary>The mesh's own bounds, around the object's origin, in local units.</summary>
        public Bounds meshBounds = new Bounds(Vector3.zero, Vector3.one);

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.TransformPoint(meshBounds.center), Vector3.Scale(meshBounds.size, transform.lossyScale)); }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public bool useWorldSpace = true;
        private Vector3[] points = new Vector3[0];
        private float startWidth, endWidth;

        public void SetVertexCount(int count) { Array.Resize(ref points, count); }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetPosition(int index, Vector3 position) { points[index] = position; }

        public override Bounds bounds
        {
            get
            {
                if (points.Length == 0) return new Bounds(transform.position, Vector3.zero);
                Bounds b = new Bounds(World(points[0]), Vector3.zero);
                foreach (Vector3 p in points) b.Encapsulate(World(p));
                float w = Math.Max(startWidth, endWidth);
                b.size += new Vector3(w, w, w);
                return b;
            }
        }

        private Vector3 World(Vector3 p) { return useWorldSpace ? p : transform.TransformPoint(p); }
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        /// <summary>The forces and torques asked for; nothing simulates them.</summary>
        public readonly List<Vector3> forces = new List<Vector3>();
        public readonly List<Vector3> torques = new List<Vector3>();

        public void AddRelativeForce(Vector3 force) { forces.Add(transform.rotation * force); }
        public void AddTorque(Vector3 torque) { torques.Add(torque); }
    }

    public class AnimationState
    {
        public string name;
        public float speed = 1f;
        public AnimationState(string name) { this.name = name; }
    }

    public class Animation : Behaviour, IEnumerable
    {
        public List<AnimationState> states = new List<AnimationState> { new AnimationState("Take 001") };
        public IEnumerator GetEnumerator() { return states.GetEnumerator(); }
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public sealed class AudioClip : Object
    {
        public float length = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public AudioRolloffMode rolloffMode;
        private bool playing;
        private float until;

        public bool isPlaying { get { return playing && (loop || Time.time < until); } }

        public void Play()
        {
            if (!enabled || !gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            playing = true;
            // The end time ignores pitch, unlike Unity, where pitch changes how fast the clip
            // plays out.
            until = Time.time + (clip == null ? 0f : clip.length);
        }

        public void Stop() { playing = false; }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            Shader s;
            // Any name yields a shader, made and cached on first use, whereas Unity returns null
            // for a name it cannot find.
            if (!shaders.TryGetValue(name, out s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(Shader shader) { this.shader = shader; }
        public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
    }

    public class TextAsset : Object
    {
        public string text;
        public byte[] bytes;
    }

    public static class Screen
    {
        public static int width = 960;
        public static int height = 640;
    }

    /// <summary>An orthographic camera: the screen maps onto the camera's view, 2 * orthographicSize high.</summary>
    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in PlayerLoop.objects.ToArray())
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        private float unit { get { return 2f * orthographicSize / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width * 0.5f) * unit, c.y + (p.y - Screen.height * 0.5f) * unit, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / unit + Screen.width * 0.5f, (p.y - c.y) / unit + Screen.height * 0.5f, p.z - c.z);
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            // The ray always points along world +z from the mapped point, whatever the camera's
            // rotation, whereas Unity uses the camera's own forward.
            return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), Vector3.forward);
        }
    }

    public static class Physics
    {
        /// <summary>Tests the active, enabled box colliders; the nearest hit within distance wins.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            bool hit = false;
            float best = distance;
            foreach (GameObject go in PlayerLoop.objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (BoxCollider c in go.GetComponents<BoxCollider>())
                {
                    float d;
                    // A box containing the ray's origin counts as a hit at distance 0, whereas
                    // Unity's raycast does not report colliders it starts inside.
                    if (!c.enabled || !c.bounds.IntersectRay(ray, out d) || d > best) continue;
                    best = d;
                    hit = true;
                    hitInfo = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
                }
            }
            return hit;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    public sealed class ExecuteInEditMode : Attribute { }
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    public sealed class HideInInspector : Attribute { }
    public sealed class SerializeField : Attribute { }
}
