// Stand-in for the Unity engine's built-in components and assets: Camera, renderers, materials,
// meshes, sprites, audio, rigidbodies, colliders, collisions, particles, Animator and Joint.
// There is no physics simulation or rendering: the host sends collisions.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>An orthographic camera looking along +z on a Screen.width x Screen.height screen.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => Object.FindObjectsOfType<Camera>() is var cameras
            ? Array.Find(cameras, c => c.enabled && c.tag == "MainCamera") : null;

        float Aspect => (float)Screen.width / Screen.height;

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var p = transform.position;
            return new Vector3(p.x + (position.x - 0.5f) * 2 * orthographicSize * Aspect,
                p.y + (position.y - 0.5f) * 2 * orthographicSize, p.z + position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position) =>
            new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
    }

    /// <summary>Named colours of a material.</summary>
    public class Material : Object
    {
        readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public Material(string name) => this.name = name;

        public Material(Material source)
        {
            name = source.name;
            _colors = new Dictionary<string, Color>(source._colors);
        }

        public void SetColor(string propertyName, Color color) => _colors[propertyName] = color;
        public Color GetColor(string propertyName) => _colors.TryGetValue(propertyName, out var c) ? c : Color.white;
    }

    public class Mesh : Object { }

    public class Sprite : Object
    {
        public Sprite(string name) => this.name = name;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        [NonSerialized] bool _ownsMaterial;

        /// <summary>The renderer's own copy of its shared material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!_ownsMaterial && sharedMaterial != null)
                {
                    sharedMaterial = new Material(sharedMaterial);
                    _ownsMaterial = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                _ownsMaterial = false;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public Color startColor = Color.white, endColor = Color.white;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class AudioClip : Object
    {
        public readonly float length;

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1;
        [NonSerialized] double _playedAt = double.MinValue;

        /// <summary>Playing from Play until the clip's length has passed (pitch speeds it up).</summary>
        public bool isPlaying => clip != null && Time._unscaledTime < _playedAt + clip.length / Mathf.Abs(pitch);

        public void Play() => _playedAt = Time._unscaledTime;
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1;
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity, angularVelocity;
        public float mass = 1, drag, angularDrag = 0.05f;

        /// <summary>A force over one physics step (0.02 s); kinematic bodies ignore it.</summary>
        public void AddForce(Vector3 force)
        {
            if (!isKinematic) velocity += force * (0.02f / mass);
        }

        /// <summary>Pushes away from the centre, weaker with distance, nothing beyond the radius.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            var offset = transform.position - explosionPosition;
            if (offset.magnitude > explosionRadius) return;
            AddForce(offset.normalized * (explosionForce * (1 - offset.magnitude / explosionRadius)));
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;

        /// <summary>A box the size of the object's scale around its position.</summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    /// <summary>A collision the host reports: the other collider and where they touched.</summary>
    public class Collision
    {
        public readonly Collider collider;
        public readonly ContactPoint[] contacts;

        public Collision(Collider other, Vector3 point)
        {
            collider = other;
            contacts = new[] { new ContactPoint { point = point } };
        }

        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit { }

    public class ParticleSystem : Component
    {
        Color _startColor = Color.white;
        [NonSerialized] public bool isPlaying;

        public void Play() => isPlaying = true;

        public MainModule main => new MainModule(this);

        /// <summary>Writes through to its particle system, as Unity's module structs do.</summary>
        public struct MainModule
        {
            readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) => _system = system;

            public Color startColor
            {
                get => _system._startColor;
                set => _system._startColor = value;
            }
        }
    }

    public class Animator : Behaviour
    {
        public void SetTrigger(string name) { }
    }

    public class Joint : Component { }

    public class ScriptableObject : Object { }
}
