// Stand-in for the game engine (UnityEngine): colours, meshes, materials, shaders, sprites and animation curves.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color green => new Color(0f, 1f, 0f, 1f);
        public static Color blue => new Color(0f, 0f, 1f, 1f);
        public static Color yellow => new Color(1f, 0.92156863f, 0.015686275f, 1f);

        public static Color operator /(Color x, float k) => new Color(x.r / k, x.g / k, x.b / k, x.a / k);

        // Equal when within the engine's small tolerance, as the engine compares colours.
        public static bool operator ==(Color x, Color y)
        {
            float dr = x.r - y.r, dg = x.g - y.g, db = x.b - y.b, da = x.a - y.a;
            return dr * dr + dg * dg + db * db + da * da < 1e-10f;
        }

        public static bool operator !=(Color x, Color y) => !(x == y);
        public override bool Equals(object other) => other is Color c && r == c.r && g == c.g && b == c.b && a == c.a;
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);

        public static Color Lerp(Color from, Color to, float t)
        {
            t = t < 0f ? 0f : t > 1f ? 1f : t;
            return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    public class Mesh : Object
    {
        internal MeshFilter owner;
        Vector3[] verts = new Vector3[0];
        Vector3[] norms = new Vector3[0];
        Color[] cols = new Color[0];
        int[] tris = new int[0];

        // Arrays are handed out and taken in as copies, as the engine does.
        public Vector3[] vertices
        {
            get => (Vector3[])verts.Clone();
            set
            {
                verts = (Vector3[])value.Clone();
                if (norms.Length != verts.Length) norms = new Vector3[0];
                if (cols.Length != verts.Length) cols = new Color[0];
            }
        }

        public Vector3[] normals
        {
            get => (Vector3[])norms.Clone();
            set { if (Fits(value.Length, "normals")) norms = (Vector3[])value.Clone(); }
        }

        public Color[] colors
        {
            get => (Color[])cols.Clone();
            set { if (Fits(value.Length, "colors")) cols = (Color[])value.Clone(); }
        }

        public int[] triangles
        {
            get => (int[])tris.Clone();
            set
            {
                foreach (int i in value)
                {
                    if (i < 0 || i >= verts.Length)
                    {
                        Debug.LogError("Mesh.triangles: index " + i + " is out of bounds of the vertices.");
                        return;
                    }
                }
                tris = (int[])value.Clone();
            }
        }

        public int vertexCount => verts.Length;

        bool Fits(int length, string what)
        {
            if (length == verts.Length || length == 0) return true;
            Debug.LogError("Mesh." + what + " is out of bounds: the array needs to be the size of Mesh.vertices.");
            return false;
        }

        internal Mesh Copy()
        {
            return new Mesh { name = name + " Instance", verts = verts, norms = norms, cols = cols, tris = tris };
        }

        /// <summary>
        /// Does nothing in this stub; in Unity it only hints that the mesh will be updated often.
        /// </summary>
        public void MarkDynamic()
        {
        }

        public void Clear()
        {
            verts = new Vector3[0];
            norms = new Vector3[0];
            cols = new Color[0];
            tris = new int[0];
        }

        // Each vertex gets the normalized sum of the (area weighted) normals of its triangles.
        public void RecalculateNormals()
        {
            var n = new Vector3[verts.Length];
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = verts[tris[i]], b = verts[tris[i + 1]], c = verts[tris[i + 2]];
                float ux = b.x - a.x, uy = b.y - a.y, uz = b.z - a.z, vx = c.x - a.x, vy = c.y - a.y, vz = c.z - a.z;
                var f = new Vector3(uy * vz - uz * vy, uz * vx - ux * vz, ux * vy - uy * vx);
                for (int k = 0; k < 3; k++)
                {
                    Vector3 s = n[tris[i + k]];
                    n[tris[i + k]] = new Vector3(s.x + f.x, s.y + f.y, s.z + f.z);
                }
            }
            for (int i = 0; i < n.Length; i++) n[i] = Unit(n[i]);
            norms = n;
        }

        // Concatenates the meshes into this one (a single sub-mesh), each moved by its matrix when
        // useMatrices is set; normals go through the inverse transpose of the matrix.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            // mergeSubMeshes is never read, so the result is one sub-mesh even when it is false;
            // Unity then gives each instance its own sub-mesh.
            var v = new List<Vector3>();
            var nm = new List<Vector3>();
            var c = new List<Color>();
            var t = new List<int>();
            bool anyNormals = false, anyColors = false;
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null) continue;
                anyNormals |= ci.mesh.norms.Length > 0;
                anyColors |= ci.mesh.cols.Length > 0;
            }
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                int offset = v.Count;
                Matrix4x4 x = ci.transform;
                for (int i = 0; i < m.verts.Length; i++)
                {
                    v.Add(useMatrices ? x.MultiplyPoint3x4(m.verts[i]) : m.verts[i]);
                    if (anyNormals) nm.Add(m.norms.Length > 0 ? (useMatrices ? TransformNormal(x, m.norms[i]) : m.norms[i]) : new Vector3(0f, 0f, 0f));
                    if (anyColors) c.Add(m.cols.Length > 0 ? m.cols[i] : Color.white);
                }
                foreach (int i in m.tris) t.Add(i + offset);
            }
            verts = v.ToArray();
            norms = nm.ToArray();
            cols = c.ToArray();
            tris = t.ToArray();
        }

        static Vector3 TransformNormal(Matrix4x4 x, Vector3 n)
        {
            float a = x.m00, b = x.m01, c = x.m02, d = x.m10, e = x.m11, f = x.m12, g = x.m20, h = x.m21, i = x.m22;
            float c00 = e * i - f * h, c01 = f * g - d * i, c02 = d * h - e * g;
            float c10 = c * h - b * i, c11 = a * i - c * g, c12 = b * g - a * h;
            float c20 = b * f - c * e, c21 = c * d - a * f, c22 = a * e - b * d;
            float sign = a * c00 + b * c01 + c * c02 < 0f ? -1f : 1f;
            return Unit(new Vector3(
                sign * (c00 * n.x + c01 * n.y + c02 * n.z),
                sign * (c10 * n.x + c11 * n.y + c12 * n.z),
                sign * (c20 * n.x + c21 * n.y + c22 * n.z)));
        }

        static Vector3 Unit(Vector3 v)
        {
            float m = (float)Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
            return m > 1e-5f ? new Vector3(v.x / m, v.y / m, v.z / m) : new Vector3(0f, 0f, 0f);
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class Material : Object
    {
        internal Renderer owner;
        Shader shader;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        readonly HashSet<string> keywords = new HashSet<string>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
            vectors = new Dictionary<string, Vector4>(source.vectors);
            keywords = new HashSet<string>(source.keywords);
        }

        // Unset properties read as zero, colours and vectors share their slots, as in the engine.
        public void SetFloat(string property, float value) => floats[property] = value;
        public float GetFloat(string property) => floats.TryGetValue(property, out float f) ? f : 0f;
        public void SetVector(string property, Vector4 value) => vectors[property] = value;
        public Vector4 GetVector(string property) => vectors.TryGetValue(property, out Vector4 v) ? v : new Vector4(0f, 0f, 0f, 0f);
        public void SetColor(string property, Color value) => vectors[property] = new Vector4(value.r, value.g, value.b, value.a);

        public Color GetColor(string property)
        {
            Vector4 v = GetVector(property);
            return new Color(v.x, v.y, v.z, v.w);
        }

        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly HashSet<string> globalKeywords = new HashSet<string>();

        public static Shader Find(string name)
        {
            // Any name yields a shader, made on the first request and reused after that; Unity
            // returns null for a shader it cannot find.
            if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader { name = name };
            return s;
        }

        internal static void Reset() => globalKeywords.Clear();

        public static void EnableKeyword(string keyword) => globalKeywords.Add(keyword);
        public static void DisableKeyword(string keyword) => globalKeywords.Remove(keyword);
        public static bool IsKeywordEnabled(string keyword) => globalKeywords.Contains(keyword);
    }

    public class ShaderVariantCollection : Object
    {
        public bool isWarmedUp { get; private set; }

        /// <summary>
        /// Only sets the flag; Unity compiles the collection's shader variants here.
        /// </summary>
        public void WarmUp()
        {
            isWarmedUp = true;
        }
    }

    public class Sprite : Object
    {
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = outTangent = 0f;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] k = new Keyframe[0];

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            k = (Keyframe[])keys.Clone();
            Array.Sort(k, (x, y) => x.time.CompareTo(y.time));
        }

        public Keyframe[] keys => (Keyframe[])k.Clone();

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        // Cubic Hermite between the two keys around the time, from the out tangent of the first and
        // the in tangent of the second; an infinite tangent holds the first value (a step). Outside
        // the keys the curve holds its end values.
        public float Evaluate(float time)
        {
            int n = k.Length;
            if (n == 0) return 0f;
            if (time <= k[0].time) return k[0].value;
            if (time >= k[n - 1].time) return k[n - 1].value;
            int i = 1;
            while (k[i].time < time) i++;
            Keyframe a = k[i - 1], b = k[i];
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float dt = b.time - a.time, s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
                + (3f * s2 - 2f * s3) * b.value + (s3 - s2) * dt * b.inTangent;
        }
    }
}
