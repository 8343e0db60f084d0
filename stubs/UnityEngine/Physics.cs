// Stand-in for the Unity engine: colliders (bounds, closest points, ray tests computed from the
// transform), Rigidbody (state only, no simulation), Physics queries and LayerMask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Raycasts here need no physics scene: RaycastAll takes each live collider that passes the
    /// enabled, active-object and layer-mask filters and asks its own RayTest, so hits come from
    /// the transforms as they are at call time. Hits are listed in collider order, not by distance,
    /// and a plain Collider never reports a hit because its RayTest always returns false.
    /// </summary>
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
    }

    public class Collider : Component
    {
        bool e_enabled = true;
        public bool enabled { get => e_enabled; set => e_enabled = value; }
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody
        {
            get { for (var t = transform; t is not null; t = t.parent) { var rb = t.GetComponent<Rigidbody>(); if (rb is not null) return rb; } return null; }
        }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public virtual Vector3 ClosestPoint(Vector3 position) => transform.position;
        internal virtual bool RayTest(Vector3 o, Vector3 d, out float t, out Vector3 normal) { t = 0; normal = Vector3.zero; return false; }

        // Oriented box helpers (local center and size through the transform).
        internal Bounds BoxBounds(Vector3 c, Vector3 size)
        {
            var tr = transform; var e = size * 0.5f;
            var b = new Bounds(tr.TransformPoint(c), Vector3.zero);
            for (int i = 0; i < 8; i++) b.Encapsulate(tr.TransformPoint(c + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
            return b;
        }
        internal Vector3 BoxClosest(Vector3 c, Vector3 size, Vector3 p)
        {
            var tr = transform; var e = size * 0.5f;
            var l = tr.InverseTransformPoint(p);
            return tr.TransformPoint(Vector3.Min(Vector3.Max(l, c - e), c + e));
        }
        // Slab test in local space; a ray starting inside does not hit (as in the engine).
        internal bool BoxRay(Vector3 c, Vector3 size, Vector3 o, Vector3 d, out float t, out Vector3 normal)
        {
            var tr = transform; var e = size * 0.5f;
            Vector3 lo = tr.InverseTransformPoint(o), ld = tr.InverseTransformVector(d), mn = c - e, mx = c + e;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int axis = -1; float sign = 0;
            t = 0; normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ld[i]) < 1e-12f) { if (lo[i] < mn[i] || lo[i] > mx[i]) return false; continue; }
                float t1 = (mn[i] - lo[i]) / ld[i], t2 = (mx[i] - lo[i]) / ld[i];
                float s = -1f;
                if (t1 > t2) { (t1, t2) = (t2, t1); s = 1f; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (axis < 0 || tmin < 0) return false;
            t = tmin;
            var ln = Vector3.zero; ln[axis] = sign;
            var ls = tr.lossyScale;
            normal = tr.TransformDirection(new Vector3(ln.x / NonZero(ls.x), ln.y / NonZero(ls.y), ln.z / NonZero(ls.z))).normalized;
            return true;
        }
        static float NonZero(float v) => Math.Abs(v) < 1e-12f ? 1e-12f : v;
        internal static bool SphereRay(Vector3 c, float r, Vector3 o, Vector3 d, out float t)
        {
            Vector3 m = o - c; float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
            t = 0;
            if (cc <= 0f || b > 0f) return false;
            float disc = b * b - cc;
            if (disc < 0) return false;
            t = -b - MathF.Sqrt(disc);
            return t >= 0;
        }
        internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            var ab = b - a; float l = ab.sqrMagnitude;
            return l < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => BoxBounds(center, size);
        public override Vector3 ClosestPoint(Vector3 position) => BoxClosest(center, size, position);
        internal override bool RayTest(Vector3 o, Vector3 d, out float t, out Vector3 n) => BoxRay(center, size, o, d, out t, out n);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        Vector3 WorldCenter => transform.TransformPoint(center);
        float WorldRadius { get { var s = transform.lossyScale; return radius * Mathf.Max(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)); } }
        public override Bounds bounds => new Bounds(WorldCenter, Vector3.one * (2f * WorldRadius));
        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 c = WorldCenter, d = position - c; float r = WorldRadius;
            return d.sqrMagnitude <= r * r ? position : c + d.normalized * r;
        }
        internal override bool RayTest(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            n = Vector3.zero;
            if (!SphereRay(WorldCenter, WorldRadius, o, d, out t)) return false;
            n = (o + d * t - WorldCenter).normalized;
            return true;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1; // 0 X, 1 Y, 2 Z

        // World segment end points and radius.
        void World(out Vector3 a, out Vector3 b, out float r)
        {
            var tr = transform; var s = tr.lossyScale;
            int i = Mathf.Clamp(direction, 0, 2);
            float sa = Math.Abs(s[i]), so = Math.Max(Math.Abs(s[(i + 1) % 3]), Math.Abs(s[(i + 2) % 3]));
            r = radius * so;
            float half = Math.Max(0f, height * sa * 0.5f - r);
            var axis = Vector3.zero; axis[i] = 1f;
            Vector3 c = tr.TransformPoint(center), dir = tr.TransformDirection(axis);
            a = c - dir * half; b = c + dir * half;
        }
        public override Bounds bounds
        {
            get
            {
                World(out var a, out var b, out float r);
                var bb = new Bounds(a, Vector3.one * (2f * r));
                bb.Encapsulate(new Bounds(b, Vector3.one * (2f * r)));
                return bb;
            }
        }
        public override Vector3 ClosestPoint(Vector3 position)
        {
            World(out var a, out var b, out float r);
            var q = ClosestOnSegment(a, b, position); var d = position - q;
            return d.sqrMagnitude <= r * r ? position : q + d.normalized * r;
        }
        internal override bool RayTest(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            World(out var a, out var b, out float r);
            t = float.PositiveInfinity; n = Vector3.zero;
            if ((o - ClosestOnSegment(a, b, o)).sqrMagnitude <= r * r) return false;
            if (SphereRay(a, r, o, d, out float ta)) t = Math.Min(t, ta);
            if (SphereRay(b, r, o, d, out float tb)) t = Math.Min(t, tb);
            var ab = b - a; float len = ab.magnitude;
            if (len > 1e-6f)
            {
                var ax = ab / len; var m = o - a;
                Vector3 dp = d - ax * Vector3.Dot(d, ax), mp = m - ax * Vector3.Dot(m, ax);
                float qa = Vector3.Dot(dp, dp), qb = 2f * Vector3.Dot(dp, mp), qc = Vector3.Dot(mp, mp) - r * r;
                float disc = qb * qb - 4f * qa * qc;
                if (qa > 1e-12f && disc >= 0)
                {
                    float tc = (-qb - MathF.Sqrt(disc)) / (2f * qa);
                    float s = Vector3.Dot(m + d * tc, ax);
                    if (tc >= 0 && s >= 0 && s <= len) t = Math.Min(t, tc);
                }
            }
            if (float.IsPositiveInfinity(t)) return false;
            var p = o + d * t;
            n = (p - ClosestOnSegment(a, b, p)).normalized;
            return true;
        }
    }

    // Mesh shapes are not kept: the collider stands as a unit box.
    public class MeshCollider : Collider
    {
        public override Bounds bounds => BoxBounds(Vector3.zero, Vector3.one);
        public override Vector3 ClosestPoint(Vector3 position) => BoxClosest(Vector3.zero, Vector3.one, position);
        internal override bool RayTest(Vector3 o, Vector3 d, out float t, out Vector3 n) => BoxRay(Vector3.zero, Vector3.one, o, d, out t, out n);
    }

    public class Rigidbody : Component
    {
        public Vector3 linearVelocity { get; set; }
        public bool isKinematic { get; set; }
        /// <summary>
        /// Setting this moves the transform at once. In Unity, setting Rigidbody.position moves the
        /// body, and the transform only follows after the next physics step.
        /// </summary>
        public Vector3 position { get => transform.position; set => transform.position = value; }
        /// <summary>
        /// This is always the transform's position. In Unity, the centre of mass comes from the
        /// body's own centerOfMass, so it can sit away from the transform's origin.
        /// </summary>
        public Vector3 worldCenterOfMass => transform.position;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        // No layer pair is set to ignore another.
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => false;

        // Triggers are hit too (the engine's default).
        static IEnumerable<Collider> Live(int layerMask)
        {
            foreach (var o in Object.s_all.ToArray())
                if (o is Collider c && !c.e_destroyed && c.enabled && c.e_gameObject.activeInHierarchy
                    && (layerMask & (1 << c.e_gameObject.layer)) != 0)
                    yield return c;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            var d = direction.normalized;
            if (d == Vector3.zero) return hits.ToArray();
            foreach (var c in Live(layerMask))
                if (c.RayTest(origin, d, out float t, out Vector3 n) && t <= maxDistance)
                    hits.Add(new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c });
            return hits.ToArray();
        }
    }

    public struct LayerMask
    {
        // The game project's layer settings: the engine's built-in layers and the game's own layers.
        static readonly string[] s_layers =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "character", "piece", "terrain", "item", "static_solid", "piece_nonsolid", "Default_small", "vehicle",
            "ragdoll", "character_net", "effect", "hitbox", "character_trigger", "character_noenv", "viewblock", "pathblocker",
            "blocker", "weapon", "smoke", "", "", "", "", "",
        };
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_layers, layerName);
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? s_layers[layer] : "";
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }
}
