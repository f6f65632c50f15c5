// Stand-in of the Unity engine: cameras, rendering objects and physics. Nothing is drawn: renderers,
// materials, meshes and textures only hold their state. Physics.Raycast tests the box colliders for real.
// Not Unity's code.
using System;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
        public Material() { name = "Material"; }
        /// <summary>
        /// Only the name and the color are copied here, while Unity's copy constructor copies the
        /// source's shader and all of its properties.
        /// </summary>
        public Material(Material source) { name = source.name; color = source.color; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices;
        public Vector2[] uv;
        public int[] triangles;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        [SerializeField] Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        public FilterMode filterMode;
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        readonly Color[] pixels;
        readonly bool alpha;

        /// <summary>
        /// The mipCount and linear arguments are ignored in this stub, while Unity uses them to
        /// build mipmaps and choose the colour space.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, int mipCount, bool linear)
        {
            this.width = width;
            this.height = height;
            alpha = textureFormat != TextureFormat.RGB24;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            if (!alpha) color.a = 1f;
            pixels[y * width + x] = color;
        }

        // outside the texture, the nearest edge pixel (clamp)
        public Color GetPixel(int x, int y) =>
            pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];

        /// <summary>
        /// The body is empty: SetPixel already writes to the array that GetPixel reads, whereas
        /// Unity's Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1920 by 1080 and can be set by the host, while in Unity the width
        /// and height are read-only and report the actual window's size.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary>The first enabled camera on an active object.</summary>
        public static Camera main
        {
            get
            {
                // No tag is checked here, while Unity's Camera.main returns only an enabled camera
                // tagged "MainCamera".
                foreach (GameObject go in Engine.objects)
                {
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled && go.activeInHierarchy) return camera;
                }
                return null;
            }
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = (pos.x / Screen.width * 2f - 1f) * tan * Screen.width / Screen.height;
            float y = (pos.y / Screen.height * 2f - 1f) * tan;
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1f));
        }
    }

    /// <summary>A box collider: size and center in its transform's local space.</summary>
    public class Collider : Component
    {
        public bool enabled = true;
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Quaternion rotation = transform.rotation, inverse = Quaternion.Inverse(rotation);
            Vector3 scale = transform.lossyScale;
            Vector3 o = Transform.Divide(inverse * (origin - transform.position), scale) - center;
            Vector3 d = Transform.Divide(inverse * direction, scale);
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float half = Math.Abs(size[i]) / 2f;
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (Math.Abs(o[i]) > half) return false;
                    continue;
                }
                float t1 = (-half - o[i]) / d[i], t2 = (half - o[i]) / d[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > near) { near = t1; axis = i; }
                far = Math.Min(far, t2);
            }
            // a ray that starts inside a collider does not hit it
            if (axis < 0 || near > far || near < 0f) return false;
            var face = new Vector3(axis == 0 ? 1 : 0, axis == 1 ? 1 : 0, axis == 2 ? 1 : 0) * (d[axis] > 0 ? -1f : 1f);
            normal = (rotation * Transform.Divide(face, scale)).normalized;
            distance = near;
            return true;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>The nearest hit among the active colliders whose layer is in the mask.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            direction = direction.normalized;
            bool found = false;
            foreach (Collider c in Engine.colliders)
            {
                if (!c.enabled || ((1 << c.gameObject.layer) & layerMask) == 0 || !c.gameObject.activeInHierarchy) continue;
                if (c.Intersect(origin, direction, out float distance, out Vector3 normal) && distance <= maxDistance
                    && (!found || distance < hitInfo.distance))
                {
                    found = true;
                    hitInfo = new RaycastHit { point = origin + direction * distance, normal = normal, distance = distance, collider = c };
                }
            }
            return found;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
    }
}
