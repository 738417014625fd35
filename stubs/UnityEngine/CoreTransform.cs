// Stand-in for the Unity engine: Transform and RectTransform (hierarchy in sibling order,
// world position = parent position + parent lossy scale * local position; rotation stored, not composed).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos, localScl = Vector3.one, localEuler;

        public Vector3 localPosition { get { return localPos; } set { localPos = value; Moved(); } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; Moved(); } }

        public Vector3 localEulerAngles
        {
            get { return new Vector3(Norm(localEuler.x), Norm(localEuler.y), Norm(localEuler.z)); }
            set { localEuler = value; }
        }

        static float Norm(float a) { a %= 360f; return a < 0 ? a + 360f : a; }

        public Vector3 position
        {
            // The world position adds the parent's lossy scale times the local position but leaves
            // out the parent's rotation, unlike Unity, which also rotates the local position by
            // the parent's rotation.
            get { return ReferenceEquals(parentT, null) ? localPos : parentT.position + Vector3.Scale(parentT.lossyScale, localPos); }
            set { localPos = ReferenceEquals(parentT, null) ? value : Div(value - parentT.position, parentT.lossyScale); Moved(); }
        }

        public Vector3 lossyScale => ReferenceEquals(parentT, null) ? localScl : Vector3.Scale(parentT.lossyScale, localScl);

        static float Div(float a, float b) => b == 0 ? 0 : a / b;
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z));

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentT)) return;
            Reparent(p, worldPositionStays);
            Engine.RefreshTree(go);
        }

        internal void Reparent(Transform p, bool worldPositionStays)
        {
            Vector3 wp = position, ws = lossyScale;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                localPos = ReferenceEquals(p, null) ? wp : Div(wp - p.position, p.lossyScale);
                localScl = ReferenceEquals(p, null) ? ws : Div(ws, p.lossyScale);
            }
            Moved();
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// A root transform always reports index 0 here, and SetSiblingIndex does nothing for it,
        /// unlike Unity, where root objects keep an order among the scene's roots.
        /// </summary>
        public int GetSiblingIndex() => ReferenceEquals(parentT, null) ? 0 : parentT.children.IndexOf(this);
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public void SetSiblingIndex(int index)
        {
            if (ReferenceEquals(parentT, null)) return;
            var list = parentT.children;
            list.Remove(this);
            list.Insert(System.Math.Max(0, System.Math.Min(index, list.Count)), this);
        }

        // Tells the physics stand-in that colliders in this subtree moved.
        internal void Moved()
        {
            if (Physics2D.all.Count == 0) return;
            foreach (var c in go.comps) if (c is Collider2D col) col.MarkDirty();
            foreach (var ch in children) ch.Moved();
        }
    }

    public sealed class RectTransform : Transform
    {
        Vector2 size, pivotV = new Vector2(0.5f, 0.5f), aMin = new Vector2(0.5f, 0.5f), aMax = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get { return localPos; }
            set { localPosition = new Vector3(value.x, value.y, localPos.z); }
        }

        public Vector2 sizeDelta { get { return size; } set { size = value; } }
        public Vector2 pivot { get { return pivotV; } set { pivotV = value; } }
        public Vector2 anchorMin { get { return aMin; } set { aMin = value; } }
        public Vector2 anchorMax { get { return aMax; } set { aMax = value; } }
        /// <summary>
        /// The rect is built from sizeDelta and the pivot alone, ignoring the anchors. In Unity,
        /// sizeDelta is added to the span between anchorMin and anchorMax, so the two agree only
        /// when those anchors coincide.
        /// </summary>
        public Rect rect => new Rect(-pivotV.x * size.x, -pivotV.y * size.y, size.x, size.y);

        internal void CopyRect(RectTransform from) { size = from.size; pivotV = from.pivotV; aMin = from.aMin; aMax = from.aMax; }
    }
}
