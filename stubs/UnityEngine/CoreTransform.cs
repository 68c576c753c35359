// Plain stand-in for the engine (UnityEngine): the transform tree, local and world placement, and UI rectangles.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition;
        internal Quat m_localRotation = Quat.identity;
        internal Vector3 m_localScale = new Vector3(1, 1, 1);

        internal virtual Vector3 LocalPos { get => m_localPosition; set => m_localPosition = value; }
        internal virtual Vector3 LocalScale => m_localScale;
        internal List<Transform> Siblings => m_parent != null ? m_parent.m_children : PlayerLoop.s_roots;
        internal Affine LocalToWorld()
        {
            Affine local = Affine.TRS(LocalPos, m_localRotation, LocalScale);
            return m_parent == null ? local : m_parent.LocalToWorld() * local;
        }
        internal Quat WorldRotation => m_parent == null ? m_localRotation : m_parent.WorldRotation * m_localRotation;
        internal Vector3 LossyScale()
        {
            Vector3 s = LocalScale;
            if (m_parent == null) return s;
            Vector3 p = m_parent.LossyScale();
            return new Vector3(p.x * s.x, p.y * s.y, p.z * s.z);
        }
        void SetWorldRotation(Quat q) => m_localRotation = m_parent == null ? q : m_parent.WorldRotation.Inverse * q;
        internal virtual void CopyFrom(Transform t)
        {
            m_localPosition = t.m_localPosition;
            m_localRotation = t.m_localRotation;
            m_localScale = t.m_localScale;
        }

        public Vector3 position
        {
            get => LocalToWorld().MultiplyPoint(new Vector3(0, 0, 0));
            set => LocalPos = m_parent == null ? value : m_parent.LocalToWorld().Inverse().MultiplyPoint(value);
        }
        public Vector3 localPosition { get => LocalPos; set => LocalPos = value; }
        public Vector3 eulerAngles { get => WorldRotation.Euler; set => SetWorldRotation(Quat.FromEuler(value)); }
        public Vector3 localEulerAngles { get => m_localRotation.Euler; set => m_localRotation = Quat.FromEuler(value); }
        public Quaternion rotation { get => MathBridge.ToUnity(WorldRotation); set => SetWorldRotation(MathBridge.FromUnity(value)); }
        public Quaternion localRotation { get => MathBridge.ToUnity(m_localRotation); set => m_localRotation = MathBridge.FromUnity(value); }
        public Vector3 localScale { get => LocalScale; set => m_localScale = value; }
        public Transform parent { get => m_parent; set => SetParent(value); }
        public Matrix4x4 worldToLocalMatrix => MathBridge.ToUnity(LocalToWorld().Inverse());
        public int childCount => m_children.Count;
        public void SetParent(Transform parent) => SetParent(parent, true);
        // moves to the end of the new parent's children; the object gets Awake/OnEnable or OnDisable when that changes
        // whether it is active in the hierarchy
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (IsNull(parent)) parent = null;
            if (m_destroyed || ReferenceEquals(parent, m_parent)) return;
            for (Transform p = parent; p != null; p = p.m_parent)
                if (ReferenceEquals(p, this)) { Debug.LogError("SetParent: '" + name + "' can't be put under its own child"); return; }
            bool before = m_gameObject.activeInHierarchy;
            Vector3 pos = position, scale = LossyScale();
            Quat rot = WorldRotation;
            Siblings.Remove(this);
            m_parent = parent;
            Siblings.Add(this);
            if (worldPositionStays)
            {
                SetWorldRotation(rot);
                Vector3 ps = parent == null ? new Vector3(1, 1, 1) : parent.LossyScale();
                m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
                position = pos;
            }
            PlayerLoop.ActiveChanged(m_gameObject, before);
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;
        public Transform GetChild(int index) => m_children[index];
        // a child by name, or a path of names "a/b"; inactive children count
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t.m_children.FirstOrDefault(c => c.m_gameObject.m_name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string n) => Find(n);
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void SetSiblingIndex(int index)
        {
            List<Transform> siblings = Siblings;
            if (!siblings.Remove(this)) return;
            siblings.Insert(Math.Clamp(index, 0, siblings.Count), this);
        }
        public int GetSiblingIndex() => Siblings.IndexOf(this);
        public void Rotate(Vector3 eulers) => m_localRotation = m_localRotation * Quat.FromEuler(eulers);
        // walks the children by index as the engine does
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < m_children.Count; i++) yield return m_children[i];
        }
    }

    public sealed class RectTransform : Transform
    {
        Vector2 m_anchorMin = new Vector2(0.5f, 0.5f), m_anchorMax = new Vector2(0.5f, 0.5f), m_pivot = new Vector2(0.5f, 0.5f);
        Vector2 m_anchoredPosition, m_sizeDelta = new Vector2(100, 100);

        // size from the parent's size between the anchors plus sizeDelta; x and y measured from the pivot
        public Rect rect
        {
            get { Vector2 s = Size(); return new Rect(-m_pivot.x * s.x, -m_pivot.y * s.y, s.x, s.y); }
        }
        public Vector2 anchorMin { get => m_anchorMin; set => m_anchorMin = value; }
        public Vector2 anchorMax { get => m_anchorMax; set => m_anchorMax = value; }
        public Vector2 pivot { get => m_pivot; set => m_pivot = value; }
        public Vector2 anchoredPosition { get => m_anchoredPosition; set => m_anchoredPosition = value; }
        public Vector2 sizeDelta { get => RootCanvas ? Size() : m_sizeDelta; set => m_sizeDelta = value; }

        // a canvas at the top of a UI tree covers the screen: its units are screen pixels divided by the CanvasScaler's factor
        bool RootCanvas => !(m_parent is RectTransform) && m_gameObject != null
            && (m_gameObject.GetComponent<Canvas>() != null || m_gameObject.GetComponent<UI.CanvasScaler>() != null);
        float CanvasScale
        {
            get { UI.CanvasScaler s = m_gameObject.GetComponent<UI.CanvasScaler>(); return s != null && s.scaleFactor > 0 ? s.scaleFactor : 1f; }
        }
        internal Vector2 Size()
        {
            if (RootCanvas) { float s = CanvasScale; return new Vector2(Screen.width / s, Screen.height / s); }
            Vector2 p = m_parent is RectTransform r ? r.Size() : default;
            return new Vector2(p.x * (m_anchorMax.x - m_anchorMin.x) + m_sizeDelta.x, p.y * (m_anchorMax.y - m_anchorMin.y) + m_sizeDelta.y);
        }
        // the point anchoredPosition is measured from, in the parent's space
        Vector2 AnchorReference()
        {
            if (!(m_parent is RectTransform r)) return default;
            Vector2 p = r.Size();
            float ax = m_anchorMin.x + (m_anchorMax.x - m_anchorMin.x) * m_pivot.x;
            float ay = m_anchorMin.y + (m_anchorMax.y - m_anchorMin.y) * m_pivot.y;
            return new Vector2(p.x * (ax - r.m_pivot.x), p.y * (ay - r.m_pivot.y));
        }
        internal override Vector3 LocalPos
        {
            get
            {
                if (RootCanvas) return new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
                Vector2 r = AnchorReference();
                return new Vector3(r.x + m_anchoredPosition.x, r.y + m_anchoredPosition.y, m_localPosition.z);
            }
            set
            {
                if (RootCanvas) return;
                Vector2 r = AnchorReference();
                m_anchoredPosition = new Vector2(value.x - r.x, value.y - r.y);
                m_localPosition.z = value.z;
            }
        }
        internal override Vector3 LocalScale { get { if (!RootCanvas) return m_localScale; float s = CanvasScale; return new Vector3(s, s, s); } }
        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            var r = (RectTransform)t;
            m_anchorMin = r.m_anchorMin; m_anchorMax = r.m_anchorMax; m_pivot = r.m_pivot;
            m_anchoredPosition = r.m_anchoredPosition; m_sizeDelta = r.m_sizeDelta;
        }
        internal IEnumerable<Vector3> Corners()
        {
            Vector2 s = Size();
            float x0 = -m_pivot.x * s.x, y0 = -m_pivot.y * s.y;
            yield return new Vector3(x0, y0, 0); yield return new Vector3(x0, y0 + s.y, 0);
            yield return new Vector3(x0 + s.x, y0 + s.y, 0); yield return new Vector3(x0 + s.x, y0, 0);
        }
    }

    public static class RectTransformUtility
    {
        // screen pixels are the world units of a screen-covering canvas
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera argument is ignored and the answer is always true. Unity projects the
            // point through the camera when one is given, and returns false when that ray never
            // meets the rectangle's plane.
            Vector3 p = rect.LocalToWorld().Inverse().MultiplyPoint(new Vector3(screenPoint.x, screenPoint.y, 0));
            localPoint = new Vector2(p.x, p.y);
            return true;
        }
        // the box around the rectangles of child and its active children, in root's local space
        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            var bounds = new Bounds();
            if (root == null || child == null) return bounds;
            Affine toRoot = root.LocalToWorld().Inverse();
            float[] min = { float.MaxValue, float.MaxValue, float.MaxValue }, max = { float.MinValue, float.MinValue, float.MinValue };
            foreach (RectTransform rt in child.GetComponentsInChildren<RectTransform>(false))
            {
                Affine m = toRoot * rt.LocalToWorld();
                foreach (Vector3 corner in rt.Corners())
                {
                    Vector3 p = m.MultiplyPoint(corner);
                    float[] v = { p.x, p.y, p.z };
                    for (int i = 0; i < 3; i++) { min[i] = Math.Min(min[i], v[i]); max[i] = Math.Max(max[i], v[i]); }
                }
            }
            // Only the centre is set, so size and extents stay zero. Unity's result also spans
            // every corner it visits, from the smallest to the largest coordinates.
            if (min[0] <= max[0]) bounds.center = new Vector3((min[0] + max[0]) / 2, (min[1] + max[1]) / 2, (min[2] + max[2]) / 2);
            return bounds;
        }
    }

    // rotation kept by the transforms (degrees in, degrees out; the engine's order: z, then x, then y)
    internal struct Quat
    {
        public double x, y, z, w;
        public Quat(double x, double y, double z, double w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static readonly Quat identity = new Quat(0, 0, 0, 1);
        public static Quat operator *(Quat a, Quat b) => new Quat(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        public Quat Inverse
        {
            get { double n = x * x + y * y + z * z + w * w; return n > 0 ? new Quat(-x / n, -y / n, -z / n, w / n) : identity; }
        }
        static Quat Axis(double ax, double ay, double az, double degrees)
        {
            double h = degrees * Math.PI / 360, s = Math.Sin(h);
            return new Quat(ax * s, ay * s, az * s, Math.Cos(h));
        }
        public static Quat FromEuler(Vector3 e) => Axis(0, 1, 0, e.y) * Axis(1, 0, 0, e.x) * Axis(0, 0, 1, e.z);
        // 3x3 rotation matrix, rows
        public double[] Matrix() => new[]
        {
            1 - 2 * (y * y + z * z), 2 * (x * y - w * z), 2 * (x * z + w * y),
            2 * (x * y + w * z), 1 - 2 * (x * x + z * z), 2 * (y * z - w * x),
            2 * (x * z - w * y), 2 * (y * z + w * x), 1 - 2 * (x * x + y * y),
        };
        public Vector3 Euler
        {
            get
            {
                double[] m = Matrix();
                double sx = Math.Clamp(-m[5], -1, 1), ex = Math.Asin(sx), ey, ez;
                if (Math.Abs(sx) < 0.999999) { ey = Math.Atan2(m[2], m[8]); ez = Math.Atan2(m[3], m[4]); }
                else { ey = Math.Atan2(-m[6], m[0]); ez = 0; }
                return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
            }
        }
        static float Degrees(double radians)
        {
            double d = radians * 180 / Math.PI % 360;
            if (d < 0) d += 360;
            return Math.Abs(d) < 1e-4 || Math.Abs(d - 360) < 1e-4 ? 0f : (float)d;
        }
    }

    // a 3x4 affine matrix, row-major: the transforms' local-to-world chain
    internal sealed class Affine
    {
        internal readonly double[] m = new double[12];
        internal static Affine TRS(Vector3 t, Quat q, Vector3 s)
        {
            var a = new Affine();
            double[] r = q.Matrix(), scale = { s.x, s.y, s.z };
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++) a.m[i * 4 + j] = r[i * 3 + j] * scale[j];
            a.m[3] = t.x; a.m[7] = t.y; a.m[11] = t.z;
            return a;
        }
        public static Affine operator *(Affine a, Affine b)
        {
            var c = new Affine();
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 4; j++)
                {
                    double v = j == 3 ? a.m[i * 4 + 3] : 0;
                    for (int k = 0; k < 3; k++) v += a.m[i * 4 + k] * b.m[k * 4 + j];
                    c.m[i * 4 + j] = v;
                }
            return c;
        }
        internal Vector3 MultiplyPoint(Vector3 p) => new Vector3(
            (float)(m[0] * p.x + m[1] * p.y + m[2] * p.z + m[3]),
            (float)(m[4] * p.x + m[5] * p.y + m[6] * p.z + m[7]),
            (float)(m[8] * p.x + m[9] * p.y + m[10] * p.z + m[11]));
        // all zeros when singular, as the engine answers
        internal Affine Inverse()
        {
            double a = m[0], b = m[1], c = m[2], d = m[4], e = m[5], f = m[6], g = m[8], h = m[9], i = m[10];
            double[] inv = { e * i - f * h, c * h - b * i, b * f - c * e, f * g - d * i, a * i - c * g, c * d - a * f, d * h - e * g, b * g - a * h, a * e - b * d };
            double det = a * inv[0] + b * inv[3] + c * inv[6];
            var r = new Affine();
            if (Math.Abs(det) < 1e-12) return r;
            for (int row = 0; row < 3; row++)
            {
                for (int col = 0; col < 3; col++) r.m[row * 4 + col] = inv[row * 3 + col] / det;
                r.m[row * 4 + 3] = -(r.m[row * 4] * m[3] + r.m[row * 4 + 1] * m[7] + r.m[row * 4 + 2] * m[11]);
            }
            return r;
        }
    }

    // Quaternion and Matrix4x4 (Math.cs) are reached through their public fields, named as the engine names them
    // (x, y, z, w and m00..m33, row then column), so this file needs nothing more from Math.cs
    internal static class MathBridge
    {
        static readonly FieldInfo[] s_quaternion = Fields(typeof(Quaternion), "x", "y", "z", "w");
        static readonly FieldInfo[] s_matrix = Fields(typeof(Matrix4x4), Enumerable.Range(0, 16).Select(i => "m" + i / 4 + i % 4).ToArray());

        static FieldInfo[] Fields(Type type, params string[] names)
        {
            FieldInfo[] fields = names.Select(n => type.GetField(n, BindingFlags.Instance | BindingFlags.Public)).ToArray();
            return fields.All(f => f != null && f.FieldType == typeof(float)) ? fields : null;
        }
        internal static Quaternion ToUnity(Quat q)
        {
            if (s_quaternion == null) { Vector3 e = q.Euler; return Quaternion.Euler(e.x, e.y, e.z); }
            object box = default(Quaternion);
            double[] v = { q.x, q.y, q.z, q.w };
            for (int i = 0; i < 4; i++) s_quaternion[i].SetValue(box, (float)v[i]);
            return (Quaternion)box;
        }
        internal static Quat FromUnity(Quaternion q)
        {
            if (s_quaternion == null) return Quat.identity;
            object box = q;
            var v = s_quaternion.Select(f => (double)(float)f.GetValue(box)).ToArray();
            return v.All(c => c == 0) ? Quat.identity : new Quat(v[0], v[1], v[2], v[3]);
        }
        internal static Matrix4x4 ToUnity(Affine a)
        {
            object box = default(Matrix4x4);
            if (s_matrix != null)
                for (int i = 0; i < 16; i++) s_matrix[i].SetValue(box, (float)(i < 12 ? a.m[i] : i == 15 ? 1 : 0));
            return (Matrix4x4)box;
        }
    }
}
