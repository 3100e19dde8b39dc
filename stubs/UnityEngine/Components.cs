// Stand-in for Unity's built-in components: cameras, renderers, materials, meshes, colliders and physics queries,
// rigidbodies, particles and audio. Nothing is drawn, simulated or played; they hold their data.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float depth;
        /// <summary>
        /// Set once from the screen size, so unlike Unity's it does not follow later resolution
        /// changes.
        /// </summary>
        public Rect pixelRect = new Rect(0, 0, Screen.width, Screen.height);

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get { return (Camera)Object.FindObjectsOfType(typeof(Camera)).FirstOrDefault(c => ((Camera)c).enabled && ((Camera)c).tag == "MainCamera"); }
        }

        /// <summary>Orthographic: the screen's height spans twice orthographicSize around the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // Always orthographic and blind to the camera's rotation, unlike Unity, which uses the
            // camera's own projection.
            float unit = 2f * orthographicSize / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here; Unity returns null for one it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Shader shader;
        internal readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Material(Shader shader) { this.shader = shader; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        /// <summary>
        /// A plain shared field; Unity's material property gives each renderer its own copy.
        /// </summary>
        public Material material;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Color[] colors = new Color[0];
        public int[] triangles = new int[0];
    }

    /// <summary>Each filter gets a mesh of its own on first use, as Unity's mesh property gives.</summary>
    public class MeshFilter : Component
    {
        [System.NonSerialized] Mesh instanceMesh;
        public Mesh mesh { get { return instanceMesh ?? (instanceMesh = new Mesh()); } set { instanceMesh = value; } }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>The world box the queries test; a plain collider is a point at its transform.</summary>
        internal virtual void Bounds(out Vector3 min, out Vector3 max)
        {
            min = max = transform.position;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 scale = Vector3.one;
            // The box stays world-aligned: rotation moves its center but does not turn it, unlike
            // Unity's box collider.
            for (Transform t = transform; t != null; t = t.parent) scale = Vector3.Scale(scale, t.localScale);
            Vector3 c = transform.TransformPoint(center);
            Vector3 half = Vector3.Scale(size, scale) * 0.5f;
            half = new Vector3(Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z));
            min = c - half;
            max = c + half;
        }
    }

    /// <summary>What OnCollisionEnter gets: the object met.</summary>
    public class Collision
    {
        public GameObject gameObject;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool useGravity = true;

        /// <summary>No simulation: the force only changes the velocity it would give over this frame.</summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            // Mass is taken as 1: Force acts as Acceleration and Impulse as VelocityChange, where
            // Unity divides both by mass.
            velocity += mode == ForceMode.Acceleration || mode == ForceMode.Force ? force * Time.deltaTime : force;
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
        {
            Vector3 d = transform.position - explosionPosition;
            if (d.magnitude > explosionRadius) return;
            float falloff = explosionRadius > 0f ? 1f - d.magnitude / explosionRadius : 1f;
            velocity += (d.normalized + Vector3.up * upwardsModifier).normalized * explosionForce * falloff * Time.deltaTime;
        }
    }

    public struct LayerMask
    {
        public int value;
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "",
            "A", "B", "Terrain", "Missile", "Camp", "GUI" };

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        /// <summary>The project's layers: A and B for the two teams, then Terrain, Missile, Camp and GUI; -1 for any other name.</summary>
        public static int NameToLayer(string layerName) { return System.Array.IndexOf(names, layerName); }
    }

    /// <summary>Queries over the live colliders' positions and boxes; nothing is simulated.</summary>
    public static class Physics
    {
        internal static readonly List<Collider> colliders = new List<Collider>();

        internal static IEnumerable<Collider> Live(int layerMask)
        {
            return colliders.ToArray().Where(c => !c.destroyed && c.enabled && c.gameObject.active && c.gameObject.InScene && (layerMask & (1 << c.gameObject.layer)) != 0);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return Live(layerMask).Where(c =>
            {
                c.Bounds(out Vector3 min, out Vector3 max);
                Vector3 closest = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
                return (closest - position).sqrMagnitude <= radius * radius;
            }).ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            return Cast(origin, direction.normalized, 0f, distance, layerMask, out hitInfo);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
        {
            return Cast(start, (end - start).normalized, 0f, (end - start).magnitude, layerMask, out _);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            return Cast(origin, direction.normalized, radius, distance, layerMask, out hitInfo);
        }

        /// <summary>The nearest box, grown by radius, that the ray meets within distance (slab test).</summary>
        static bool Cast(Vector3 origin, Vector3 dir, float radius, float distance, int layerMask, out RaycastHit hit)
        {
            hit = new RaycastHit();
            float best = float.PositiveInfinity;
            foreach (Collider c in Live(layerMask))
            {
                c.Bounds(out Vector3 min, out Vector3 max);
                // Growing the box on each axis reaches farther at its corners than Unity's sphere
                // sweep does.
                Vector3 grow = Vector3.one * radius;
                if (Enter(origin, dir, min - grow, max + grow, out float t) && t <= distance && t < best)
                {
                    best = t;
                    hit = new RaycastHit { point = origin + dir * t, distance = t, collider = c };
                }
            }
            return best < float.PositiveInfinity;
        }

        static bool Enter(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float tEnter)
        {
            // Starting at 0, an origin inside a box hits it at distance 0; Unity's raycasts miss
            // colliders that contain their origin.
            float tMin = 0f, tMax = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(ds[i]) < 1e-8f)
                {
                    if (os[i] < mins[i] || os[i] > maxs[i]) { tEnter = 0; return false; }
                    continue;
                }
                float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                tMin = Mathf.Max(tMin, t1);
                tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax) { tEnter = 0; return false; }
            }
            tEnter = tMin;
            return true;
        }
    }

    public struct Particle
    {
        public Vector3 position;
    }

    /// <summary>Holds its settings; Emit adds particles at the emitter, none move.</summary>
    public class ParticleEmitter : Component
    {
        public bool emit;
        public float minSize, maxSize, minEmission, maxEmission;
        public Vector3 localVelocity, rndVelocity;
        public Particle[] particles = new Particle[0];

        public void Emit()
        {
            int count = Mathf.RoundToInt(Random.Range(minEmission, maxEmission));
            particles = particles.Concat(Enumerable.Repeat(new Particle { position = transform.position }, count)).ToArray();
        }
    }

    /// <summary>Nothing is played: Play and Stop only set isPlaying.</summary>
    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public AudioClip clip;
        public bool loop;
        /// <summary>
        /// Stays true after Play until Stop, even for a clip that doesn't loop; Unity's turns false
        /// when the clip ends.
        /// </summary>
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }

    public enum PlayMode { StopSameLayer, StopAll }
    public enum WrapMode { Default, Once, Loop, PingPong, ClampForever }
}
