// Stand-in of Unity's geometry, rendering, physics and camera types (Mesh, MeshFilter, renderers, Material, Shader,
// colliders, Physics.Raycast, Rigidbody, Camera, Screen, RenderSettings, Animator), written for this project.
// Nothing is drawn: renderers keep their state, and the camera's projection is computed as Unity's.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        // The MeshFilter that made this mesh as its own copy (MeshFilter.mesh).
        [NonSerialized] internal MeshFilter owner;
        internal Vector3[] vertexArray = new Vector3[0];
        internal int[] indexArray = new int[0];
        Vector3[] normalArray = new Vector3[0];
        Vector2[] uvArray = new Vector2[0];
        Bounds localBounds;

        // 16-bit indices (Unity's default) reach 65535 vertices; UInt32 lifts the limit.
        public Rendering.IndexFormat indexFormat { get; set; }

        // Unity hands out copies of the arrays: changing a returned array does not change the mesh.
        public Vector3[] vertices
        {
            get => (Vector3[])vertexArray.Clone();
            set
            {
                Vector3[] next = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                if (indexFormat == Rendering.IndexFormat.UInt16 && next.Length > 65535)
                {
                    Debug.LogError("Mesh.vertices is too large. A mesh may not have more than 65535 vertices.");
                    return;
                }
                if (indexArray.Any(i => i >= next.Length))
                {
                    Debug.LogError("Mesh.vertices is too small. The supplied vertex array has less vertices than are referenced by the triangles array.");
                    return;
                }
                if (next.Length != vertexArray.Length)
                {
                    if (normalArray.Length > 0)
                        Array.Resize(ref normalArray, next.Length);
                    if (uvArray.Length > 0)
                        Array.Resize(ref uvArray, next.Length);
                }
                vertexArray = next;
                RecalculateBounds();
            }
        }

        public int[] triangles
        {
            get => (int[])indexArray.Clone();
            set
            {
                int[] next = value ?? new int[0];
                if (next.Length % 3 != 0)
                {
                    Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
                    return;
                }
                if (next.Any(i => i < 0 || i >= vertexArray.Length))
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + next.Length + ", VertexCount: " + vertexArray.Length);
                    return;
                }
                indexArray = (int[])next.Clone();
                RecalculateBounds();
            }
        }

        public Vector2[] uv
        {
            get => (Vector2[])uvArray.Clone();
            set
            {
                if (value != null && value.Length != 0 && value.Length != vertexArray.Length)
                    Debug.LogError("Mesh.uv is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                else
                    uvArray = value == null ? new Vector2[0] : (Vector2[])value.Clone();
            }
        }

        /// <summary>
        /// Normals can only be read here and come only from RecalculateNormals, while Unity's
        /// Mesh.normals can also be assigned by a script.
        /// </summary>
        public Vector3[] normals => (Vector3[])normalArray.Clone();

        /// <summary>
        /// Bounds can only be read here, whereas Unity's Mesh.bounds can also be assigned. Here
        /// they change only when vertices or triangles are set or RecalculateBounds runs.
        /// </summary>
        public Bounds bounds => localBounds;

        public void RecalculateBounds()
        {
            IEnumerable<Vector3> used = indexArray.Length > 0 ? indexArray.Select(i => vertexArray[i]) : vertexArray;
            bool first = true;
            Bounds b = new Bounds();
            foreach (Vector3 v in used)
            {
                if (first)
                    b = new Bounds(v, Vector3.zero);
                else
                    b.Encapsulate(v);
                first = false;
            }
            localBounds = b;
        }

        // Each vertex gets the sum of the normals of the triangles it belongs to (weighted by their area), normalized.
        public void RecalculateNormals()
        {
            Vector3[] sum = new Vector3[vertexArray.Length];
            for (int t = 0; t + 2 < indexArray.Length; t += 3)
            {
                int a = indexArray[t], b = indexArray[t + 1], c = indexArray[t + 2];
                Vector3 face = Vector3.Cross(vertexArray[b] - vertexArray[a], vertexArray[c] - vertexArray[a]);
                sum[a] += face;
                sum[b] += face;
                sum[c] += face;
            }
            normalArray = sum.Select(n => n.normalized).ToArray();
        }

        // Tangents only feed the normal maps of the renderer, which the stand-in does not have.
        public void RecalculateTangents()
        {
        }

        internal override Object CloneAsset()
        {
            Mesh copy = (Mesh)base.CloneAsset();
            copy.owner = null;
            return copy;
        }

        // The built-in meshes of GameObject.CreatePrimitive: a unit cube and a sphere of radius 0.5, as Unity's.
        static readonly Dictionary<PrimitiveType, Mesh> primitives = new Dictionary<PrimitiveType, Mesh>();

        internal static Mesh Primitive(PrimitiveType type)
        {
            if (primitives.TryGetValue(type, out Mesh cached))
                return cached;
            List<Vector3> points = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<int> indices = new List<int>();
            if (type == PrimitiveType.Cube)
            {
                foreach (Vector3 n in new[] { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back })
                {
                    // u and v span the face so that the triangles below face outwards (Unity's front faces wind clockwise).
                    Vector3 u = Mathf.Abs(n.y) > 0.5f ? Vector3.right : Vector3.up;
                    Vector3 v = Vector3.Cross(u, n);
                    int start = points.Count;
                    Vector3 centre = n * 0.5f;
                    points.AddRange(new[] { centre - u * 0.5f - v * 0.5f, centre + u * 0.5f - v * 0.5f, centre - u * 0.5f + v * 0.5f, centre + u * 0.5f + v * 0.5f });
                    uvs.AddRange(new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) });
                    indices.AddRange(new[] { start, start + 3, start + 1, start + 3, start, start + 2 });
                }
            }
            else
            {
                // This sphere has 17 × 25 = 425 vertices, with the seam and pole points repeated,
                // and 24 × 15 × 2 = 720 triangles. Unity's built-in sphere has 515 vertices and
                // 768 triangles, so counts read from this one differ from Unity's. The cube's 24
                // vertices and 12 triangles match.
                const int rings = 16, segments = 24;
                for (int i = 0; i <= rings; i++)
                    for (int j = 0; j <= segments; j++)
                    {
                        double theta = Math.PI * i / rings, phi = 2.0 * Math.PI * j / segments;
                        points.Add(new Vector3((float)(Math.Sin(theta) * Math.Cos(phi)), (float)Math.Cos(theta), (float)(Math.Sin(theta) * Math.Sin(phi))) * 0.5f);
                        uvs.Add(new Vector2((float)j / segments, 1f - (float)i / rings));
                    }
                for (int i = 0; i < rings; i++)
                    for (int j = 0; j < segments; j++)
                    {
                        int a = i * (segments + 1) + j, b = a + segments + 1;
                        if (i + 1 < rings)
                            AddOutward(points, indices, a, b, b + 1);
                        if (i > 0)
                            AddOutward(points, indices, a, b + 1, a + 1);
                    }
            }
            Mesh mesh = new Mesh { name = type.ToString(), vertices = points.ToArray(), triangles = indices.ToArray(), uv = uvs.ToArray() };
            mesh.RecalculateNormals();
            primitives[type] = mesh;
            return mesh;
        }

        static void AddOutward(List<Vector3> points, List<int> indices, int a, int b, int c)
        {
            Vector3 face = Vector3.Cross(points[b] - points[a], points[c] - points[a]);
            if (Vector3.Dot(face, points[a] + points[b] + points[c]) < 0f)
                (b, c) = (c, b);
            indices.AddRange(new[] { a, b, c });
        }
    }

    public enum PrimitiveType
    {
        Sphere = 0,
        Cube = 3
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }

        // As Unity: the first read gives this filter its own copy of the shared mesh (or a new mesh if it has none).
        public Mesh mesh
        {
            get
            {
                if (m_Mesh != null && m_Mesh.owner == this)
                    return m_Mesh;
                Mesh own = m_Mesh == null ? new Mesh() : (Mesh)m_Mesh.CloneAsset();
                if (m_Mesh != null)
                    own.name = m_Mesh.name + " Instance";
                own.owner = this;
                m_Mesh = own;
                return own;
            }
            set => m_Mesh = value;
        }
    }

    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material m_Material;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public Material sharedMaterial { get => m_Material; set => m_Material = value; }

        // As Unity: the first read gives this renderer its own copy of the shared material, so that changing it
        // changes this object only.
        public Material material
        {
            get
            {
                if (m_Material == null || m_Material.owner == this)
                    return m_Material;
                Material own = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                own.owner = this;
                m_Material = own;
                return own;
            }
            set => m_Material = value;
        }

        // The axis-aligned box in world space around what the renderer draws; empty when it draws nothing
        // (disabled, or its object inactive), as in Unity.
        public Bounds bounds => enabled && gameObject.activeInHierarchy ? WorldBounds() : new Bounds(Vector3.zero, Vector3.zero);

        internal virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);

        // Whether any camera would draw it: enabled, active, and its bounds inside some active camera's view.
        public bool isVisible => enabled && gameObject.activeInHierarchy && Engine.FindObjects(typeof(Camera)).Cast<Camera>().Any(c => c.Sees(bounds));
    }

    public sealed class MeshRenderer : Renderer
    {
        internal override Bounds WorldBounds()
        {
            Mesh mesh = GetComponent<MeshFilter>()?.sharedMesh;
            if (mesh == null)
                return base.WorldBounds();
            Bounds local = mesh.bounds;
            Bounds world = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
            for (int corner = 0; corner < 8; corner++)
            {
                Vector3 sign = new Vector3((corner & 1) == 0 ? -1f : 1f, (corner & 2) == 0 ? -1f : 1f, (corner & 4) == 0 ? -1f : 1f);
                world.Encapsulate(transform.TransformPoint(local.center + Vector3.Scale(local.extents, sign)));
            }
            return world;
        }
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];

        public int positionCount
        {
            get => m_Positions.Length;
            set => Array.Resize(ref m_Positions, Math.Max(0, value));
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            m_Positions[index] = position;
        }

        // The positions are in world space (Unity's default, useWorldSpace).
        internal override Bounds WorldBounds()
        {
            // The box spans only the positions and leaves no room for the line's width, which
            // Unity's LineRenderer bounds take in.
            if (m_Positions.Length == 0)
                return base.WorldBounds();
            Bounds b = new Bounds(m_Positions[0], Vector3.zero);
            foreach (Vector3 p in m_Positions)
                b.Encapsulate(p);
            return b;
        }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Find never gives null here, even for a name that no shader has, and each call makes a
        /// new object. Unity gives null for a shader it cannot find.
        /// </summary>
        Shader(string name) => this.name = name;

        // The stand-in has no shader code: a shader is its name.
        public static Shader Find(string name) => new Shader(name);
    }

    public class Material : Object
    {
        [NonSerialized] internal Renderer owner;
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(Shader shader)
        {
            this.shader = shader;
            // Every shader starts with a white _Color here. In Unity the starting values come from
            // the shader's own property defaults.
            colors["_Color"] = new Color(1f, 1f, 1f, 1f);
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
        }

        public Shader shader { get; set; }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public void SetColor(string name, Color value) => colors[name] = value;

        public Color GetColor(string name) => colors.TryGetValue(name, out Color value) ? value : new Color(0f, 0f, 0f, 0f);

        internal override Object CloneAsset()
        {
            Material copy = new Material(this) { name = name + "(Clone)" };
            return copy;
        }

        // The material Unity gives the primitives it creates.
        static Material defaultMaterial;

        internal static Material Default => defaultMaterial ??= new Material(Shader.Find("Standard")) { name = "Default-Material" };
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; } = new Material(Shader.Find("Skybox/Procedural")) { name = "Default-Skybox" };
    }

    public class Collider : Component
    {
        bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        // The nearest entry of a world-space ray (unit direction), as its distance and surface normal.
        internal virtual bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }
    }

    public sealed class MeshCollider : Collider
    {
        Mesh m_Mesh;

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }

        // Ray against each triangle (front faces only, as PhysX does for a mesh collider), in the mesh's own space.
        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            distance = float.PositiveInfinity;
            normal = Vector3.zero;
            if (m_Mesh == null)
                return false;
            Vector3 origin = transform.InverseTransformPoint(ray.origin);
            Vector3 direction = transform.InverseTransformPoint(ray.origin + ray.direction) - origin;
            Vector3[] v = m_Mesh.vertexArray;
            int[] t = m_Mesh.indexArray;
            int best = -1;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                Vector3 a = v[t[i]], e1 = v[t[i + 1]] - a, e2 = v[t[i + 2]] - a;
                if (Vector3.Dot(Vector3.Cross(e1, e2), direction) >= 0f)
                    continue;
                Vector3 p = Vector3.Cross(direction, e2);
                float det = Vector3.Dot(e1, p);
                if (Mathf.Abs(det) < 1e-12f)
                    continue;
                Vector3 s = origin - a;
                float u = Vector3.Dot(s, p) / det;
                if (u < 0f || u > 1f)
                    continue;
                Vector3 q = Vector3.Cross(s, e1);
                float w = Vector3.Dot(direction, q) / det;
                if (w < 0f || u + w > 1f)
                    continue;
                float along = Vector3.Dot(e2, q) / det;
                if (along >= 0f && along < distance)
                {
                    distance = along;
                    best = i;
                }
            }
            if (best < 0)
                return false;
            // The local direction maps onto the unit world direction, so the parameter is the world distance.
            Vector3 wa = transform.TransformPoint(v[t[best]]);
            normal = Vector3.Cross(transform.TransformPoint(v[t[best + 1]]) - wa, transform.TransformPoint(v[t[best + 2]]) - wa).normalized;
            return true;
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = Vector3.one;

        // Slabs in the box's own space; a ray starting inside the box does not hit it, as in Unity.
        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 origin = transform.InverseTransformPoint(ray.origin) - center;
            Vector3 direction = transform.InverseTransformPoint(ray.origin + ray.direction) - transform.InverseTransformPoint(ray.origin);
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float o = i == 0 ? origin.x : i == 1 ? origin.y : origin.z;
                float d = i == 0 ? direction.x : i == 1 ? direction.y : direction.z;
                float half = (i == 0 ? size.x : i == 1 ? size.y : size.z) * 0.5f;
                if (Mathf.Abs(d) < 1e-12f)
                {
                    if (o < -half || o > half)
                        return false;
                    continue;
                }
                float t1 = (-half - o) / d, t2 = (half - o) / d;
                if (Mathf.Min(t1, t2) > enter)
                {
                    enter = Mathf.Min(t1, t2);
                    axis = i;
                }
                exit = Mathf.Min(exit, Mathf.Max(t1, t2));
            }
            if (axis < 0 || enter > exit || enter < 0f)
                return false;
            distance = enter;
            float side = (axis == 0 ? direction.x : axis == 1 ? direction.y : direction.z) > 0f ? -1f : 1f;
            Vector3 local = new Vector3(axis == 0 ? side : 0f, axis == 1 ? side : 0f, axis == 2 ? side : 0f);
            normal = (transform.rotation * new Vector3(local.x / transform.lossyScale.x, local.y / transform.lossyScale.y, local.z / transform.lossyScale.z)).normalized;
            return true;
        }
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        // Unity scales the sphere by the largest axis of the object's scale; a ray starting inside does not hit it.
        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 scale = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
            Vector3 c = transform.TransformPoint(center);
            Vector3 m = ray.origin - c;
            float b = Vector3.Dot(m, ray.direction), k = Vector3.Dot(m, m) - r * r;
            if (k <= 0f || b > 0f)
                return false;
            float discriminant = b * b - k;
            if (discriminant < 0f)
                return false;
            distance = -b - (float)Math.Sqrt(discriminant);
            normal = (ray.origin + ray.direction * distance - c).normalized;
            return true;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }

        public Vector3 normal { get; set; }

        public float distance { get; set; }

        public Collider collider { get; internal set; }

        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        const int IgnoreRaycastLayer = 2;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity);

        // The nearest hit among the enabled colliders of active objects (the Ignore Raycast layer left out, as by default).
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float nearest = maxDistance;
            bool found = false;
            foreach (GameObject go in Engine.All(true))
            {
                if (go.layer == IgnoreRaycastLayer)
                    continue;
                foreach (Collider collider in go.GetComponents<Collider>())
                    if (collider.enabled && collider.Intersect(ray, out float distance, out Vector3 normal) && distance <= nearest)
                    {
                        nearest = distance;
                        found = true;
                        hitInfo = new RaycastHit { point = ray.origin + ray.direction * distance, normal = normal, distance = distance, collider = collider };
                    }
            }
            return found;
        }
    }

    public enum CollisionDetectionMode
    {
        Discrete,
        Continuous,
        ContinuousDynamic,
        ContinuousSpeculative
    }

    // Kept as state: the scripts only use kinematic bodies without gravity, which the physics engine does not move.
    public sealed class Rigidbody : Component
    {
        public bool useGravity { get; set; } = true;

        public bool isKinematic { get; set; }

        public CollisionDetectionMode collisionDetectionMode { get; set; }
    }

    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }
    }

    // The stand-in's screen: a fixed size.
    public static class Screen
    {
        public static int width { get; } = 1920;

        public static int height { get; } = 1080;

        /// <summary>
        /// Unity's currentResolution is the display's mode, which can differ from the window's
        /// width and height. Here both are the same fixed 1920 × 1080.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height };
    }

    // A perspective camera filling the screen. Its view looks along transform.forward; scale is ignored, as in Unity.
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        public float nearClipPlane { get; set; } = 0.3f;

        public float farClipPlane { get; set; } = 1000f;

        public Color backgroundColor { get; set; } = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0.0196078438f);

        /// <summary>
        /// The aspect is read-only here and fixed by the screen at 1920 / 1080 ≈ 1.78, whereas
        /// Unity lets a script set a camera's aspect.
        /// </summary>
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main => (Camera)Engine.FindObjects(typeof(Camera)).FirstOrDefault(c => ((Camera)c).CompareTag("MainCamera"));

        float TanHalf => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(
                (local.x / (local.z * TanHalf * aspect) + 1f) * 0.5f,
                (local.y / (local.z * TanHalf) + 1f) * 0.5f,
                local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
        }

        // z is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float x = position.x / Screen.width * 2f - 1f, y = position.y / Screen.height * 2f - 1f;
            Vector3 local = new Vector3(x * position.z * TanHalf * aspect, y * position.z * TanHalf, position.z);
            return transform.position + transform.rotation * local;
        }

        // From the near plane, through the pixel.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 start = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(start, start - transform.position);
        }

        // Frustum test of a box: hidden when all eight corners lie outside the same clip plane.
        internal bool Sees(Bounds box)
        {
            int outside = 0x3F;
            for (int corner = 0; corner < 8; corner++)
            {
                Vector3 p = box.center + Vector3.Scale(box.extents, new Vector3((corner & 1) == 0 ? -1f : 1f, (corner & 2) == 0 ? -1f : 1f, (corner & 4) == 0 ? -1f : 1f));
                Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
                float w = local.z, x = local.x / (TanHalf * aspect), y = local.y / TanHalf;
                int flags = (x < -w ? 1 : 0) | (x > w ? 2 : 0) | (y < -w ? 4 : 0) | (y > w ? 8 : 0) | (local.z < nearClipPlane ? 16 : 0) | (local.z > farClipPlane ? 32 : 0);
                outside &= flags;
            }
            return outside == 0;
        }
    }

    // Animation is not played: the controller keeps the state it was told to play.
    public sealed class Animator : Behaviour
    {
        [NonSerialized] internal string state;

        public void Play(string stateName) => state = stateName;
    }
}

namespace UnityEngine.Rendering
{
    // Unity keeps the mesh index format here (Mesh.indexFormat).
    public enum IndexFormat
    {
        UInt16,
        UInt32
    }
}
