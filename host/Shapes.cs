// The start: the pipe pieces (shape prefabs) and their placeholder meshes, built in code.
using System.Collections.Generic;
using Board.Shapes;
using UnityEngine;
using Water;

public static class Shapes
{
    // Directions of a piece's open ends at rotation 0; a connector sits at the middle of that edge.
    static readonly Vector3 E = new Vector3(1, 0, 0), W = new Vector3(-1, 0, 0), N = new Vector3(0, 0, 1), S = new Vector3(0, 0, -1);
    const float WaterY = 0.2f;

    // Open ends per piece at rotation 0 and their connector slots (ModuleConnectorType: the side's
    // quarter turn from +z). A two-ended strip (CornerWaterMeshAnim) runs from its slot 2 end
    // (vertices 0,1) to its slot 1 = R90 end (8,9); the tee's bar runs R270 (0,1) to R90 (8,9) and
    // its stem to R180 (12,13).
    public static Vector3[] Ends(ShapeTypeEnum type)
    {
        if (IsTee(type))
        {
            return new[] { W, E, S };
        }
        return type == ShapeTypeEnum.Corner || type == ShapeTypeEnum.CornerFixed ? new[] { S, E } : new[] { W, E };
    }

    public static int[] Slots(ShapeTypeEnum type)
    {
        return IsTee(type) ? new[] { 3, 1, 2 } : new[] { 2, 1 };
    }

    static bool IsTee(ShapeTypeEnum type)
    {
        return type == ShapeTypeEnum.Tee || type == ShapeTypeEnum.TeeFixed;
    }

    // A piece: root AbstractShape + WaterFilling (+ ShapeClick and BoxCollider when playable);
    // child 0 "mesh", "water", one connector per open end, "AO" shadow.
    public static GameObject Piece(string name, ShapeTypeEnum type, bool playable, Material mat, Material waterMat, Waterfall waterfall)
    {
        GameObject root = Make.Obj(name);
        AbstractShape shape = playable ? root.AddComponent<Shape>() : (AbstractShape)root.AddComponent<BorderShape>();
        shape.ShapeType = type;
        Vector3[] ends = Ends(type);
        int[] slots = Slots(type);

        GameObject meshGo = Make.Obj("mesh", root.transform);
        MeshFilter mf = meshGo.AddComponent<MeshFilter>();
        mf.sharedMesh = PieceMesh(name, ends);
        meshGo.AddComponent<MeshRenderer>().sharedMaterial = mat;
        meshGo.AddComponent<ShapeMesh>();
        if (playable)
        {
            meshGo.AddComponent<ShapeTutorialAnimator>();
        }

        GameObject water = Make.Obj("water", root.transform, new Vector3(0, WaterY, 0));
        water.AddComponent<MeshFilter>().sharedMesh = IsTee(type) ? TeeWaterMesh(ends) : StripWaterMesh(ends[0], ends[1]);
        MeshRenderer wr = water.AddComponent<MeshRenderer>();
        wr.sharedMaterial = waterMat;
        wr.enabled = false;
        WaterMeshAnim anim = IsTee(type) ? water.AddComponent<TeeWaterMeshAnim>() : (WaterMeshAnim)water.AddComponent<CornerWaterMeshAnim>();
        water.AddComponent<WaterFillingAnimationsEventsHandler>().lastAnim = "";

        WaterFilling filling = root.AddComponent<WaterFilling>();
        filling.waterfallPrefab = waterfall;
        shape.RefWaterAnim = anim;
        shape.waterFilling = filling;

        anim.moduleConnectors = new ModuleConnector[4];
        for (int i = 0; i < ends.Length; i++)
        {
            GameObject c = Make.Obj("connector" + i, root.transform, ends[i] * 0.5f + new Vector3(0, WaterY, 0));
            c.transform.localEulerAngles = new Vector3(0, Mathf.Atan2(ends[i].x, ends[i].z) * Mathf.Rad2Deg, 0);
            ModuleConnector mc = c.AddComponent<ModuleConnector>();
            mc.type = (ModuleConnectorType)slots[i];
            anim.moduleConnectors[slots[i]] = mc;
        }

        if (playable)
        {
            GameObject ao = Make.Obj("AO", root.transform, new Vector3(0, 0.01f, 0));
            ao.transform.localEulerAngles = new Vector3(90, 0, 0);
            SpriteRenderer sr = ao.AddComponent<SpriteRenderer>();
            sr.sprite = Make.Sprite("AO");
            sr.color = new Color(0, 0, 0, 1);
            ((Shape)shape).meshFilter = mf;
            root.AddComponent<ShapeClick>().shape = (Shape)shape;
            root.AddComponent<BoxCollider>();
        }
        return root;
    }

    // Placeholder art: a flat quad for the hub and one for each arm.
    static Mesh PieceMesh(string name, Vector3[] ends)
    {
        var v = new List<Vector3>();
        var t = new List<int>();
        Quad(v, t, new Vector3(-0.2f, 0.1f, -0.2f), new Vector3(0.4f, 0, 0), new Vector3(0, 0, 0.4f));
        foreach (Vector3 d in ends)
        {
            Vector3 side = new Vector3(d.z, 0, -d.x) * 0.2f;
            Quad(v, t, d * 0.2f - side + new Vector3(0, 0.1f, 0), d * 0.3f, side * 2);
        }
        Mesh m = new Mesh();
        m.name = name;
        m.vertices = v.ToArray();
        m.triangles = t.ToArray();
        m.RecalculateNormals();
        return m;
    }

    static void Quad(List<Vector3> v, List<int> t, Vector3 o, Vector3 a, Vector3 b)
    {
        int i = v.Count;
        v.Add(o);
        v.Add(o + a);
        v.Add(o + a + b);
        v.Add(o + b);
        t.AddRange(new[] { i, i + 2, i + 1, i, i + 3, i + 2 });
    }

    // A two-ended water strip: pairs 0,1 at end a, 2,3 halfway in, 4,5 at the hub, 6,7 and 8,9 at
    // end b; the heights (y) start at 0 and the colours are transparent until filled.
    static Mesh StripWaterMesh(Vector3 a, Vector3 b)
    {
        var v = new List<Vector3>();
        Pair(v, a * 0.5f, a);
        Pair(v, a * 0.25f, a);
        Pair(v, Vector3.zero, (a - b).sqrMagnitude > 3.9f ? a : (a - b));
        Pair(v, b * 0.25f, -b);
        Pair(v, b * 0.5f, -b);
        return WaterMesh(v);
    }

    // The tee's bar: pairs 0,1 (ends[0]) to 8,9 (ends[1]) over the hub pair 4,5; its stem: pair
    // 10,11 beside the hub to 12,13 at ends[2].
    static Mesh TeeWaterMesh(Vector3[] ends)
    {
        Mesh m = StripWaterMesh(ends[0], ends[1]);
        var v = new List<Vector3>(m.vertices);
        Pair(v, ends[2] * 0.15f, -ends[2]);
        Pair(v, ends[2] * 0.5f, -ends[2]);
        Mesh tee = WaterMesh(v);
        var t = new List<int>(tee.triangles);
        Strip(t, 10, 2);
        tee.triangles = t.ToArray();
        return tee;
    }

    // A pair across the flow direction dir at p (the water's width is 0.3).
    static void Pair(List<Vector3> v, Vector3 p, Vector3 dir)
    {
        Vector3 side = new Vector3(dir.z, 0, -dir.x).normalized * 0.15f;
        v.Add(p - side);
        v.Add(p + side);
    }

    static void Strip(List<int> t, int first, int pairs)
    {
        for (int k = 0; k < pairs - 1; k++)
        {
            int a = first + 2 * k;
            t.AddRange(new[] { a, a + 2, a + 1, a + 1, a + 2, a + 3 });
        }
    }

    static Mesh WaterMesh(List<Vector3> v)
    {
        Mesh m = new Mesh();
        m.name = "water";
        m.vertices = v.ToArray();
        var c = new Color[v.Count];
        for (int i = 0; i < c.Length; i++)
        {
            c[i] = new Color(0.3f, 0.6f, 1f, 0f);
        }
        m.colors = c;
        var n = new Vector3[v.Count];
        for (int i = 0; i < n.Length; i++)
        {
            n[i] = Vector3.up;
        }
        m.normals = n;
        var t = new List<int>();
        Strip(t, 0, 5);
        m.triangles = t.ToArray();
        return m;
    }

    // A falling sheet below a connector (forward is out of the pipe), transparent until it runs.
    public static Mesh FallMesh()
    {
        Mesh m = new Mesh();
        m.name = "waterfall";
        m.vertices = new[] { new Vector3(-0.15f, 0, 0), new Vector3(0.15f, 0, 0), new Vector3(-0.15f, 0, 0.1f), new Vector3(0.15f, 0, 0.1f), new Vector3(-0.15f, -1.5f, 0.25f), new Vector3(0.15f, -1.5f, 0.25f) };
        m.colors = new[] { Clear(), Clear(), Clear(), Clear(), Clear(), Clear() };
        var t = new List<int>();
        Strip(t, 0, 3);
        m.triangles = t.ToArray();
        m.RecalculateNormals();
        return m;
    }

    static Color Clear()
    {
        return new Color(0.3f, 0.6f, 1f, 0f);
    }
}
