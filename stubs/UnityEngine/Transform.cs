// Stand-in for the game engine (UnityEngine): the transform hierarchy.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each transform keeps its local position, rotation and scale together with its parent and
    /// children, and world values are derived through the parent chain. lossyScale is internal
    /// here, while Unity's Transform.lossyScale is public.
    /// </summary>
    public enum Space
    {
        World,
        Self
    }

    public class Transform : Component
    {
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;
        internal Transform par;
        internal List<Transform> kids = new List<Transform>();

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value.Normalized(); }
        public Vector3 localScale { get => ls; set => ls = value; }

        public Vector3 position
        {
            get => par == null ? lp : par.localToWorldMatrix.MultiplyPoint3x4(lp);
            set => lp = par == null ? value : par.localToWorldMatrix.inverse.MultiplyPoint3x4(value);
        }

        public Quaternion rotation
        {
            get => par == null ? lr : (par.rotation * lr).Normalized();
            set => lr = (par == null ? value : Quaternion.Inverse(par.rotation) * value).Normalized();
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

        internal Vector3 lossyScale => par == null ? ls : Vector3.Scale(par.lossyScale, ls);

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;

        public Matrix4x4 localToWorldMatrix =>
            par == null ? Matrix4x4.TRS(lp, lr, ls) : par.localToWorldMatrix * Matrix4x4.TRS(lp, lr, ls);

        public Transform parent { get => par; set => SetParent(value, true); }

        public int childCount => kids.Count;

        public Transform GetChild(int index) => kids[index];

        /// <summary>
        /// Root transforms report sibling index 0 here and ignore SetSiblingIndex, whereas Unity
        /// orders root objects within their scene.
        /// </summary>
        public int GetSiblingIndex() => par == null ? 0 : par.kids.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (par == null) return;
            par.kids.Remove(this);
            par.kids.Insert(Mathf.Clamp(index, 0, par.kids.Count), this);
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == par) return;
            for (var t = p; t != null; t = t.par)
                if (t == this)
                {
                    Debug.LogError("Can't make " + name + " a child of itself or of its own child");
                    return;
                }
            var wasActive = go.activeInHierarchy;
            var (wp, wr, ws) = (position, rotation, lossyScale);
            par?.kids.Remove(this);
            par = p;
            p?.kids.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                var s = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(s.x == 0 ? ws.x : ws.x / s.x, s.y == 0 ? ws.y : ws.y / s.y, s.z == 0 ? ws.z : ws.z / s.z);
            }
            Engine.Reparented(this, wasActive);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => lr = (lr * Quaternion.Euler(xAngle, yAngle, zAngle)).Normalized();

        public void Translate(float x, float y, float z) => Translate(x, y, z, Space.Self);

        public void Translate(float x, float y, float z, Space relativeTo)
        {
            var v = new Vector3(x, y, z);
            position += relativeTo == Space.Self ? rotation * v : v;
        }
    }

    /// <summary>
    /// This class is empty here, unlike Unity's RectTransform, which adds anchors, pivot and size.
    /// </summary>
    public sealed class RectTransform : Transform
    {
    }
}
