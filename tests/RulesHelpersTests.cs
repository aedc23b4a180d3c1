// Tests of the scene and editor helpers: the ProGrids and Polybrush helpers and MeshOptimizer.AutoWeld.
using Polybrush;
using ProGrids;
using UnityEngine;
using Xunit;

public class RulesHelpersTests : Rules
{
    [Fact]
    public void GridHelpersMaskAxesScaleUnitsAndTestTheView()
    {
        // Launches into the Menu scene so that the camera, Background, Water and Hills exist for
        // Find.
        Menu();
        var v = new Vector3(2, 3, 4);
        // InverseAxisMask zeroes the named axis, so NegY on (2,3,4) gives (2,0,4). AxisMask keeps
        // only the named axis, so NegZ gives (0,0,4). A Neg axis does not flip the sign.
        Assert.Equal(new Vector3(2, 0, 4), pg_Enum.InverseAxisMask(v, Axis.NegY));
        Assert.Equal(new Vector3(0, 3, 4), pg_Enum.InverseAxisMask(v, Axis.X));
        Assert.Equal(new Vector3(0, 0, 4), pg_Enum.AxisMask(v, Axis.NegZ));
        // An undefined axis value leaves the vector unchanged under both masks.
        Assert.Equal(v, pg_Enum.AxisMask(v, (Axis)99));
        Assert.Equal(v, pg_Enum.InverseAxisMask(v, (Axis)99));
        // Compared as an exact float, so the unit's literal value must match bit for bit.
        Assert.Equal(0.025399987f, pg_Enum.SnapUnitValue(SnapUnit.Inch));
        Assert.Equal(0.9144f, pg_Enum.SnapUnitValue(SnapUnit.Yard));
        Assert.Equal(5f, pg_Enum.SnapUnitValue(SnapUnit.Parsec));
        // An undefined unit falls back to 1.
        Assert.Equal(1f, pg_Enum.SnapUnitValue((SnapUnit)99));
        // Sums the components: 2 + 3 + 4 = 9.
        Assert.Equal(9f, v.Sum());

        Camera camera = Camera.main;
        // The membership check compares transforms, so Background is found and Water is not.
        Transform[] roots = { camera.transform, Find("Background").transform };
        Assert.True(roots.Contains(Find("Background").transform));
        Assert.False(roots.Contains(Find("Water").transform));
        // The origin is in view, while a point 100 units along x and a point one unit behind the
        // camera are not.
        Assert.True(camera.InFrustum(Vector3.zero));
        Assert.False(camera.InFrustum(new Vector3(100, 0, 0)));
        Assert.False(camera.InFrustum(camera.transform.position - camera.transform.forward));
    }

    [Fact]
    public void BrushHelpersFlipMirroredAxesAndApplyTheVertexStreams()
    {
        Menu();
        // Each mirror flag negates its axis, so X|Z gives (-1,1,-1). With no flags the result is
        // all ones.
        Assert.Equal(new Vector3(-1, 1, -1), (z_BrushMirror.X | z_BrushMirror.Z).ToVector3());
        Assert.Equal(Vector3.one, ((z_BrushMirror)0).ToVector3());
        Assert.Equal(Vector3.forward, z_Direction.Forward.ToVector3());
        Assert.Equal(Vector3.right, z_Direction.Right.ToVector3());
        // An undefined direction gives the zero vector.
        Assert.Equal(Vector3.zero, ((z_Direction)9).ToVector3());

        GameObject hills = Find("Hills");
        Mesh streams = hills.GetComponent<z_AdditionalVertexStreams>().m_AdditionalVertexStreamMesh;
        Assert.NotNull(streams);
        // The component's stream mesh must be the very object the renderer uses, not a copy.
        Assert.Same(streams, hills.GetComponent<MeshRenderer>().additionalVertexStreams);
    }

    // Buckets of 0.5, threshold 0.02: vertex 3 lies 0.01 from vertex 1 and is welded to it; 4 and 5
    // are as close but on two sides of a bucket edge, so both stay; 6 lies 0.1 from vertex 0, beyond
    // the threshold, and stays.
    [Fact]
    public void AutoWeldMergesCloseVerticesInABucketAndRemapsTriangles()
    {
        var mesh = new Mesh
        {
            vertices = new[]
            {
                new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 0, 1),
                new Vector3(1.01f, 0, 0), new Vector3(0.49f, 0, 1), new Vector3(0.51f, 0, 1), new Vector3(0, 0, 0.1f)
            }
        };
        mesh.triangles = new[] { 0, 1, 2, 3, 2, 0, 4, 5, 2, 6, 0, 2 };
        mesh.colors = new Color[7];

        // The weld edits the mesh in place and returns the same instance.
        Assert.Same(mesh, MeshOptimizer.AutoWeld(mesh, 0.02f, 0.5f));
        // Vertex 3 is dropped, so 4, 5 and 6 shift down to 3, 4 and 5.
        Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 0, 1), new Vector3(0.49f, 0, 1), new Vector3(0.51f, 0, 1), new Vector3(0, 0, 0.1f) }, mesh.vertices);
        // Index 3 is remapped to 1, its weld target. Indexes 4, 5 and 6 become 3, 4 and 5.
        Assert.Equal(new[] { 0, 1, 2, 1, 2, 0, 3, 4, 2, 5, 0, 2 }, mesh.triangles);
        // Colors are emptied rather than reduced to six entries, while normals match the six
        // remaining vertices.
        Assert.Empty(mesh.colors);
        Assert.Equal(6, mesh.normals.Length);
    }
}
