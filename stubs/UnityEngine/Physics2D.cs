// Stand-in for the Unity engine: 2D physics. Circle, box and edge colliders (registered while enabled
// and active), Rigidbody2D (drag, velocity, AddForce; no collision response), trigger-enter messages
// for pairs that start to overlap, and the overlap/raycast queries, over a uniform grid broad phase.
using System.Collections.Generic;
using NonSerialized = System.NonSerializedAttribute;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public sealed class Rigidbody2D : Component
    {
        /// <summary>
        /// AddForce changes this velocity at once, taking the mass as 1, while Unity divides the
        /// force by the body's mass and applies it during the next physics step.
        /// </summary>
        public Vector2 velocity;
        /// <summary>
        /// gravityScale and angularDrag are held but never read by Simulate, so there is no gravity
        /// and no spin damping here, while Unity pulls Dynamic bodies by Physics2D.gravity times
        /// gravityScale and damps their rotation by angularDrag.
        /// </summary>
        public float drag, angularDrag = 0.05f, gravityScale = 1f;
        public RigidbodyType2D bodyType;
        public bool simulated = true;

        /// <summary>The object's world position.</summary>
        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        /// <summary>Mass 1: adds force times the step time to the velocity.</summary>
        public void AddForce(Vector2 force) => velocity += force * Time.fixedDeltaTime;

        internal override void OnStateChanged(bool on)
        {
            if (on) Physics2D.bodies.Add(this); else Physics2D.bodies.Remove(this);
            go.tr.Moved();
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        Vector2 off;
        [NonSerialized] internal int id = ++Physics2D.nextId, ver, entries, stamp, pieces;
        [NonSerialized] internal bool registered, dirty;
        [NonSerialized] internal Rigidbody2D rb;
        [NonSerialized] internal float z, x0, y0, x1, y1, best;

        public Vector2 offset { get { return off; } set { off = value; MarkDirty(); } }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; !ReferenceEquals(t, null); t = t.parentT)
                {
                    var b = t.go.GetComponent<Rigidbody2D>();
                    if (!ReferenceEquals(b, null)) return b;
                }
                return null;
            }
        }

        internal override void OnStateChanged(bool on) { if (on) Physics2D.Register(this); else Physics2D.Unregister(this); }

        internal void MarkDirty()
        {
            if (!registered || dirty) return;
            dirty = true;
            Physics2D.dirty.Add(this);
        }

        /// <summary>Computes the world geometry (pieces, their bounds, the whole bounds).</summary>
        internal void Build()
        {
            var t = transform;
            Vector3 p = t.position, s = t.lossyScale;
            z = p.z;
            rb = attachedRigidbody;
            // The offset is scaled but not rotated, and BuildShape likewise ignores the object's
            // rotation, unlike Unity, where the offset and the box and edge shapes turn with the
            // Transform.
            BuildShape(new Vector2(p.x + off.x * s.x, p.y + off.y * s.y), s);
            x0 = y0 = float.MaxValue; x1 = y1 = float.MinValue;
            for (int i = 0; i < pieces; i++)
            {
                PieceBounds(i, out float a, out float b, out float c, out float d);
                if (a < x0) x0 = a; if (b < y0) y0 = b; if (c > x1) x1 = c; if (d > y1) y1 = d;
            }
        }

        internal abstract void BuildShape(Vector2 origin, Vector3 scale);
        internal abstract void PieceBounds(int i, out float minX, out float minY, out float maxX, out float maxY);
    }

    public sealed class CircleCollider2D : Collider2D
    {
        float r = 0.5f;
        [NonSerialized] internal Vector2 wc;
        [NonSerialized] internal float wr;

        public float radius { get { return r; } set { r = value; MarkDirty(); } }

        internal override void BuildShape(Vector2 o, Vector3 s)
        {
            wc = o;
            wr = r * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
            pieces = 1;
        }

        internal override void PieceBounds(int i, out float a, out float b, out float c, out float d)
        { a = wc.x - wr; b = wc.y - wr; c = wc.x + wr; d = wc.y + wr; }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        Vector2 sz = Vector2.one;
        [NonSerialized] internal Vector2 wc, half;

        public Vector2 size { get { return sz; } set { sz = value; MarkDirty(); } }

        internal override void BuildShape(Vector2 o, Vector3 s)
        {
            wc = o;
            half = new Vector2(Mathf.Abs(sz.x * s.x) / 2, Mathf.Abs(sz.y * s.y) / 2);
            pieces = 1;
        }

        internal override void PieceBounds(int i, out float a, out float b, out float c, out float d)
        { a = wc.x - half.x; b = wc.y - half.y; c = wc.x + half.x; d = wc.y + half.y; }
    }

    public sealed class EdgeCollider2D : Collider2D
    {
        Vector2[] pts = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };
        float er;
        [NonSerialized] internal Vector2[] wp = new Vector2[0];

        /// <summary>Points in the object's space; reading gives a copy, as in the engine.</summary>
        public Vector2[] points
        {
            get { return (Vector2[])pts.Clone(); }
            set { pts = (Vector2[])value.Clone(); MarkDirty(); }
        }

        public float edgeRadius { get { return er; } set { er = value; MarkDirty(); } }

        /// <summary>Back to a single edge of two points.</summary>
        public void Reset() => points = new[] { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };

        internal override void BuildShape(Vector2 o, Vector3 s)
        {
            if (wp.Length != pts.Length) wp = new Vector2[pts.Length];
            for (int i = 0; i < pts.Length; i++) wp[i] = new Vector2(o.x + pts[i].x * s.x, o.y + pts[i].y * s.y);
            pieces = pts.Length - 1;
        }

        internal override void PieceBounds(int i, out float a, out float b, out float c, out float d)
        {
            Vector2 p = wp[i], q = wp[i + 1];
            a = Mathf.Min(p.x, q.x) - er; b = Mathf.Min(p.y, q.y) - er;
            c = Mathf.Max(p.x, q.x) + er; d = Mathf.Max(p.y, q.y) + er;
        }

        internal float Radius => er;
    }

    /// <summary>
    /// Holds only collider, point and transform, while Unity's RaycastHit2D also gives the normal,
    /// distance, fraction and rigidbody of the hit.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Transform transform => collider == null ? null : collider.transform;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        internal static int nextId;
        internal static readonly List<Collider2D> all = new List<Collider2D>();
        internal static readonly List<Collider2D> dirty = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        static readonly HashSet<long> ignoredPairs = new HashSet<long>();
        static readonly bool[,] ignoredLayers = new bool[32, 32];
        static HashSet<long> overlapping = new HashSet<long>(), current = new HashSet<long>();
        static readonly List<Collider2D> entering = new List<Collider2D>();

        // ---- broad phase: uniform grid of 4-unit cells; an edge collider indexes each segment ----
        struct Entry { public Collider2D c; public int seg, ver; }
        const float Cell = 4f;
        const long MaxCells = 256;
        static Dictionary<long, List<Entry>> cells = new Dictionary<long, List<Entry>>();
        static readonly List<Entry> big = new List<Entry>();
        static readonly List<Entry> found = new List<Entry>();
        static readonly List<Collider2D> hitList = new List<Collider2D>();
        static int liveEntries, totalEntries, queryStamp;

        static int C(float v) => (int)System.Math.Floor(v / Cell);
        static long Key(int x, int y) => ((long)x << 32) | (uint)y;
        static long PairKey(Collider2D a, Collider2D b) => a.id < b.id ? ((long)a.id << 32) | (uint)b.id : ((long)b.id << 32) | (uint)a.id;
        static bool Live(Entry e) => e.ver == e.c.ver && e.c.registered;

        internal static void Register(Collider2D c)
        {
            if (c.registered) return;
            c.registered = true;
            all.Add(c);
            Insert(c);
        }

        internal static void Unregister(Collider2D c)
        {
            if (!c.registered) return;
            Remove(c);
            c.registered = false;
            all.Remove(c);
        }

        static void Insert(Collider2D c)
        {
            c.ver++;
            c.Build();
            c.entries = 0;
            var e = new Entry { c = c, ver = c.ver };
            for (int i = 0; i < c.pieces; i++)
            {
                c.PieceBounds(i, out float a, out float b, out float d, out float f);
                int cx0 = C(a), cy0 = C(b), cx1 = C(d), cy1 = C(f);
                e.seg = i;
                if ((long)(cx1 - cx0 + 1) * (cy1 - cy0 + 1) > MaxCells) { big.Add(e); c.entries++; continue; }
                for (int x = cx0; x <= cx1; x++)
                    for (int y = cy0; y <= cy1; y++)
                    {
                        long k = Key(x, y);
                        if (!cells.TryGetValue(k, out var list)) cells[k] = list = new List<Entry>();
                        list.Add(e);
                        c.entries++;
                    }
            }
            liveEntries += c.entries;
            totalEntries += c.entries;
        }

        static void Remove(Collider2D c)
        {
            c.ver++;
            liveEntries -= c.entries;
            c.entries = 0;
        }

        static void Sync()
        {
            foreach (var c in dirty)
            {
                c.dirty = false;
                if (c.registered) { Remove(c); Insert(c); }
            }
            dirty.Clear();
            if (totalEntries > 4 * liveEntries + 65536)
            {
                cells = new Dictionary<long, List<Entry>>();
                big.Clear();
                liveEntries = totalEntries = 0;
                foreach (var c in all) Insert(c);
            }
        }

        // Fills `found` with the live pieces whose cells meet the box (duplicates possible).
        static void Gather(float ax, float ay, float bx, float by)
        {
            found.Clear();
            int cx0 = C(ax), cy0 = C(ay), cx1 = C(bx), cy1 = C(by);
            if (float.IsInfinity(ax) || float.IsInfinity(bx) || float.IsInfinity(ay) || float.IsInfinity(by) ||
                (long)(cx1 - cx0 + 1) * (cy1 - cy0 + 1) > 4096)
            {
                foreach (var c in all)
                    for (int i = 0; i < c.pieces; i++) found.Add(new Entry { c = c, seg = i, ver = c.ver });
                return;
            }
            for (int x = cx0; x <= cx1; x++)
                for (int y = cy0; y <= cy1; y++)
                    if (cells.TryGetValue(Key(x, y), out var list))
                    {
                        int n = 0;
                        for (int i = 0; i < list.Count; i++)
                        {
                            var e = list[i];
                            if (!Live(e)) continue;
                            list[n++] = e;
                            found.Add(e);
                        }
                        totalEntries -= list.Count - n;
                        list.RemoveRange(n, list.Count - n);
                    }
            foreach (var e in big) if (Live(e)) found.Add(e);
        }

        static bool Passes(Collider2D c, int mask, float minDepth, float maxDepth) =>
            ((1 << c.go.layer) & mask) != 0 && (c.rb == null || c.rb.simulated) && c.z >= minDepth && c.z <= maxDepth;

        // ---- narrow phase ----

        static float SegDistSq(Vector2 p, Vector2 a, Vector2 b)
        {
            float ex = b.x - a.x, ey = b.y - a.y, l = ex * ex + ey * ey;
            float t = l > 0 ? Mathf.Clamp01(((p.x - a.x) * ex + (p.y - a.y) * ey) / l) : 0;
            float dx = p.x - (a.x + ex * t), dy = p.y - (a.y + ey * t);
            return dx * dx + dy * dy;
        }

        // Does piece `seg` of o (every piece when seg < 0) touch the circle (c, r)?
        static bool Touches(Collider2D o, int seg, Vector2 c, float r)
        {
            switch (o)
            {
                case CircleCollider2D cc:
                    return (c - cc.wc).sqrMagnitude <= (r + cc.wr) * (r + cc.wr);
                case BoxCollider2D bc:
                    float dx = Mathf.Max(Mathf.Abs(c.x - bc.wc.x) - bc.half.x, 0), dy = Mathf.Max(Mathf.Abs(c.y - bc.wc.y) - bc.half.y, 0);
                    return dx * dx + dy * dy <= r * r;
                case EdgeCollider2D ec:
                    float rr = (r + ec.Radius) * (r + ec.Radius);
                    for (int i = seg < 0 ? 0 : seg, n = seg < 0 ? ec.pieces : seg + 1; i < n; i++)
                        if (SegDistSq(c, ec.wp[i], ec.wp[i + 1]) <= rr) return true;
                    return false;
            }
            return false;
        }

        static bool Overlap(Collider2D a, Collider2D b, int bseg)
        {
            if (b is CircleCollider2D cb) return Touches(a, -1, cb.wc, cb.wr);
            if (a is CircleCollider2D ca) return Touches(b, bseg, ca.wc, ca.wr);
            if (a is BoxCollider2D ba && b is BoxCollider2D bb)
                return Mathf.Abs(ba.wc.x - bb.wc.x) <= ba.half.x + bb.half.x && Mathf.Abs(ba.wc.y - bb.wc.y) <= ba.half.y + bb.half.y;
            // A box and an edge never count as overlapping in this stub, though Unity detects
            // contacts between those two shapes.
            return false;
        }

        static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        static bool RayCircle(Vector2 o, Vector2 d, Vector2 c, float r, out float t)
        {
            t = 0;
            Vector2 m = o - c;
            float cc = m.sqrMagnitude - r * r;
            if (cc <= 0) return true;
            float b = Vector2.Dot(m, d), disc = b * b - cc;
            if (b > 0 || disc < 0) return false;
            t = -b - Mathf.Sqrt(disc);
            return true;
        }

        static bool RaySeg(Vector2 o, Vector2 d, Vector2 a, Vector2 b, out float t)
        {
            Vector2 e = b - a, ao = a - o;
            float den = Cross(d, e);
            t = 0;
            if (Mathf.Abs(den) < 1e-9f) return false;
            t = Cross(ao, e) / den;
            float u = Cross(ao, d) / den;
            return t >= 0 && u >= 0 && u <= 1;
        }

        // Distance along the ray to the first contact with piece `seg` of c (0 when the origin is inside).
        static bool Ray(Collider2D c, int seg, Vector2 o, Vector2 d, out float t)
        {
            t = 0;
            switch (c)
            {
                case CircleCollider2D cc:
                    return RayCircle(o, d, cc.wc, cc.wr, out t);
                case BoxCollider2D bc:
                    float tmin = 0, tmax = float.MaxValue;
                    for (int axis = 0; axis < 2; axis++)
                    {
                        float od = axis == 0 ? o.x : o.y, dd = axis == 0 ? d.x : d.y;
                        float lo = axis == 0 ? bc.wc.x - bc.half.x : bc.wc.y - bc.half.y, hi = axis == 0 ? bc.wc.x + bc.half.x : bc.wc.y + bc.half.y;
                        if (Mathf.Abs(dd) < 1e-9f) { if (od < lo || od > hi) return false; continue; }
                        float t1 = (lo - od) / dd, t2 = (hi - od) / dd;
                        if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                        tmin = Mathf.Max(tmin, t1); tmax = Mathf.Min(tmax, t2);
                        if (tmin > tmax) return false;
                    }
                    t = tmin;
                    return true;
                case EdgeCollider2D ec:
                    Vector2 a = ec.wp[seg], b = ec.wp[seg + 1];
                    float r = ec.Radius;
                    if (r <= 0) return RaySeg(o, d, a, b, out t);
                    if (SegDistSq(o, a, b) <= r * r) return true;
                    bool hit = false;
                    t = float.MaxValue;
                    Vector2 n = new Vector2(a.y - b.y, b.x - a.x).normalized * r;
                    if (RayCircle(o, d, a, r, out float u) && u < t) { t = u; hit = true; }
                    if (RayCircle(o, d, b, r, out u) && u < t) { t = u; hit = true; }
                    if (RaySeg(o, d, a + n, b + n, out u) && u < t) { t = u; hit = true; }
                    if (RaySeg(o, d, a - n, b - n, out u) && u < t) { t = u; hit = true; }
                    return hit;
            }
            return false;
        }

        // ---- queries ----

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = -1)
        {
            var one = new Collider2D[1];
            return OverlapCircleNonAlloc(point, radius, one, layerMask) > 0 ? one[0] : null;
        }

        /// <summary>
        /// The default layerMask of -1 includes the Ignore Raycast layer, unlike Unity, whose
        /// default Physics2D.DefaultRaycastLayers leaves that layer out; the same holds for Raycast
        /// and RaycastNonAlloc.
        /// </summary>
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = -1)
        {
            Sync();
            Gather(point.x - radius, point.y - radius, point.x + radius, point.y + radius);
            int stamp = ++queryStamp, count = 0;
            foreach (var e in found)
            {
                if (count >= results.Length) break;
                var c = e.c;
                if (c.stamp == stamp || !Passes(c, layerMask, float.NegativeInfinity, float.PositiveInfinity)) continue;
                if (!Touches(c, e.seg, point, radius)) continue;
                c.stamp = stamp;
                results[count++] = c;
            }
            return count;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity,
            int layerMask = -1, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            var one = new RaycastHit2D[1];
            RaycastNonAlloc(origin, direction, one, distance, layerMask, minDepth, maxDepth);
            return one[0];
        }

        /// <summary>Hits sorted by distance, one per collider; point is the first contact.</summary>
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity,
            int layerMask = -1, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            Sync();
            Vector2 d = direction.normalized;
            if (d.sqrMagnitude == 0) return 0;
            Vector2 end = origin + d * distance;
            Gather(Mathf.Min(origin.x, end.x), Mathf.Min(origin.y, end.y), Mathf.Max(origin.x, end.x), Mathf.Max(origin.y, end.y));
            int stamp = ++queryStamp;
            hitList.Clear();
            foreach (var e in found)
            {
                var c = e.c;
                if (!Passes(c, layerMask, minDepth, maxDepth) || !Ray(c, e.seg, origin, d, out float t) || t > distance) continue;
                if (c.stamp != stamp) { c.stamp = stamp; c.best = t; hitList.Add(c); }
                else if (t < c.best) c.best = t;
            }
            hitList.Sort((a, b) => a.best.CompareTo(b.best));
            int count = System.Math.Min(hitList.Count, results.Length);
            for (int i = 0; i < count; i++)
                results[i] = new RaycastHit2D { collider = hitList[i], point = origin + d * hitList[i].best };
            return count;
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            long k = PairKey(collider1, collider2);
            if (ignore) ignoredPairs.Add(k); else ignoredPairs.Remove(k);
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            ignoredLayers[layer1, layer2] = ignoredLayers[layer2, layer1] = ignore;
        }

        // ---- simulation step ----

        internal static void Simulate(float dt)
        {
            Sync();
            // Bodies only move by their velocity, with no collision response, so Dynamic bodies
            // pass through solid colliders, unlike in Unity.
            foreach (var b in bodies.ToArray())
            {
                if (!b.simulated || b.bodyType == RigidbodyType2D.Static) continue;
                if (b.bodyType == RigidbodyType2D.Dynamic) b.velocity /= 1f + b.drag * dt;
                if (b.velocity.x == 0 && b.velocity.y == 0) continue;
                var t = b.transform;
                Vector3 p = t.position;
                float nx = p.x + b.velocity.x * dt, ny = p.y + b.velocity.y * dt;
                if (nx != p.x || ny != p.y) t.position = new Vector3(nx, ny, p.z);
            }
            Sync();

            // Pairs are looked for from colliders whose object answers OnTriggerEnter2D.
            current.Clear();
            // Only OnTriggerEnter2D is sent here, while Unity also sends OnTriggerStay2D and
            // OnTriggerExit2D, and OnCollisionEnter2D for solid pairs.
            entering.Clear();
            foreach (var c in all)
            {
                if ((c.rb != null && !c.rb.simulated) || !c.go.HasTriggerReceiver) continue;
                Gather(c.x0, c.y0, c.x1, c.y1);
                foreach (var e in found)
                {
                    var o = e.c;
                    if (ReferenceEquals(o, c)) continue;
                    long k = PairKey(c, o);
                    if (current.Contains(k)) continue;
                    if ((o.rb != null && !o.rb.simulated) || (!c.isTrigger && !o.isTrigger) || (c.rb == null && o.rb == null)) continue;
                    if (c.rb != null && ReferenceEquals(c.rb, o.rb)) continue;
                    if (ignoredLayers[c.go.layer, o.go.layer] || ignoredPairs.Contains(k)) continue;
                    if (!Overlap(c, o, e.seg)) continue;
                    current.Add(k);
                    if (!overlapping.Contains(k)) { entering.Add(c); entering.Add(o); }
                }
            }
            var swap = overlapping; overlapping = current; current = swap;

            var pairs = entering.ToArray();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                SendEnter(pairs[i], pairs[i + 1]);
                SendEnter(pairs[i + 1], pairs[i]);
            }
        }

        static void SendEnter(Collider2D self, Collider2D other)
        {
            if (self.go.destroyed) return;
            foreach (var comp in self.go.comps.ToArray())
                if (comp is MonoBehaviour mb && !mb.destroyed)
                    Messages.Call(mb, Messages.Of(mb).OnTriggerEnter2D, other);
        }

        internal static void Reset()
        {
            foreach (var c in all) c.registered = false;
            all.Clear(); dirty.Clear(); bodies.Clear();
            ignoredPairs.Clear();
            System.Array.Clear(ignoredLayers, 0, ignoredLayers.Length);
            overlapping.Clear(); current.Clear(); entering.Clear();
            cells = new Dictionary<long, List<Entry>>();
            big.Clear(); found.Clear(); hitList.Clear();
            liveEntries = totalEntries = 0;
        }
    }
}
