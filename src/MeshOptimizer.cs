using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Merges the child meshes that share this object's material into a single mesh on this object,
/// then hides those children.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class MeshOptimizer : MonoBehaviour
{
    private MeshFilter meshFilter;
    private MeshRenderer meshRenderer;

    void Awake()
    {
        meshFilter = GetComponent<MeshFilter>();
        meshRenderer = GetComponent<MeshRenderer>();
    }

    void Start()
    {
        CombineMesh(0);
    }
    /// <summary>
    /// Combines meshes of the children into one mesh
    /// </summary>
    private void CombineMesh(float delay)
    {
        //Function that takes all the meshes of the children and combine it into one mesh.
        MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();

        List<CombineInstance> combineInstances = new List<CombineInstance>();
        Material material = GetComponent<MeshRenderer>().sharedMaterial;

        for (int i = 0; i < meshFilters.Length; i++)
        {
            // Only children with the same shared material and a mesh are merged. Other children
            // keep rendering as they are.
            if (material == meshFilters[i].GetComponent<MeshRenderer>().sharedMaterial && meshFilters[i].sharedMesh != null)
            {
                CombineInstance combine = new CombineInstance();
                combine.mesh = meshFilters[i].sharedMesh;
                // Each child's local-to-world matrix bakes world positions into the merged mesh.
                // That is why this transform is reset to the origin with zero rotation and unit
                // scale afterwards, so the mesh is not offset or scaled a second time.
                combine.transform = meshFilters[i].transform.localToWorldMatrix;
                combineInstances.Add(combine);
                meshFilters[i].GetComponent<MeshRenderer>().enabled = false;
            }
        }
        // A new Mesh is made on every call, so a shared asset is never overwritten. The true, true
        // arguments merge everything into one submesh and use the transforms.
        meshFilter.sharedMesh = new Mesh();
        meshFilter.sharedMesh.CombineMeshes(combineInstances.ToArray(), true, true);
        meshFilter.sharedMesh.RecalculateNormals();
        meshRenderer.enabled = true;

        transform.position = Vector3.zero;
        transform.eulerAngles = Vector3.zero;
        transform.localScale = Vector3.one;

        // Marks this object for static batching. After this it should no longer be moved.
        StaticBatchingUtility.Combine(new GameObject[] { gameObject }, gameObject);
    }

    /// <summary>
    /// Swaps back to the separate child renderers, but only for static children that match the
    /// material. The merged renderer is turned off.
    /// </summary>
    public void ShowMeshes()
    {
        MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
        Material material = GetComponent<MeshRenderer>().sharedMaterial;
        for (int i = 0; i < meshFilters.Length; i++)
        {
            if (meshFilters[i].gameObject.isStatic && material == meshFilters[i].GetComponent<MeshRenderer>().sharedMaterial && meshFilters[i].sharedMesh != null)
            {
                meshFilters[i].gameObject.GetComponent<MeshRenderer>().enabled = true;
            }
        }
        GetComponent<MeshRenderer>().enabled = false;
    }
    public void HideMeshes()
    {
        MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
        Material material = GetComponent<MeshRenderer>().sharedMaterial;
        for (int i = 0; i < meshFilters.Length; i++)
        {
            if (meshFilters[i].gameObject.isStatic && material == meshFilters[i].GetComponent<MeshRenderer>().sharedMaterial && meshFilters[i].sharedMesh != null)
            {
                meshFilters[i].gameObject.GetComponent<MeshRenderer>().enabled = false;
            }
        }
        GetComponent<MeshRenderer>().enabled = true;
    }

    /// <summary>
    /// Combine duplicated vertices
    /// </summary>
    /// <param name="mesh">The mesh</param>
    /// <param name="threshold">Minimum desired distance between vertices / 2</param>
    /// <param name="bucketStep">Minimum desiredistance * 2</param>
    /// <returns>The optimized mesh</returns>
    public static Mesh AutoWeld(Mesh mesh, float threshold, float bucketStep)
    {
        Vector3[] oldVertices = mesh.vertices;
        Vector3[] newVertices = new Vector3[oldVertices.Length];
        int[] old2new = new int[oldVertices.Length];
        int newSize = 0;

        // Find AABB
        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        for (int i = 0; i < oldVertices.Length; i++)
        {
            if (oldVertices[i].x < min.x) min.x = oldVertices[i].x;
            if (oldVertices[i].y < min.y) min.y = oldVertices[i].y;
            if (oldVertices[i].z < min.z) min.z = oldVertices[i].z;
            if (oldVertices[i].x > max.x) max.x = oldVertices[i].x;
            if (oldVertices[i].y > max.y) max.y = oldVertices[i].y;
            if (oldVertices[i].z > max.z) max.z = oldVertices[i].z;
        }

        // Make cubic buckets, each with dimensions "bucketStep"
        int bucketSizeX = Mathf.FloorToInt((max.x - min.x) / bucketStep) + 1;
        int bucketSizeY = Mathf.FloorToInt((max.y - min.y) / bucketStep) + 1;
        int bucketSizeZ = Mathf.FloorToInt((max.z - min.z) / bucketStep) + 1;
        List<int>[,,] buckets = new List<int>[bucketSizeX, bucketSizeY, bucketSizeZ];

        // Make new vertices
        for (int i = 0; i < oldVertices.Length; i++)
        {
            // Determine which bucket it belongs to
            int x = Mathf.FloorToInt((oldVertices[i].x - min.x) / bucketStep);
            int y = Mathf.FloorToInt((oldVertices[i].y - min.y) / bucketStep);
            int z = Mathf.FloorToInt((oldVertices[i].z - min.z) / bucketStep);
            // Check if new vertex
            int newIndex = -1;
            // Cells are made only when first used, which saves memory on sparse meshes.
            if (buckets[x, y, z] == null) buckets[x, y, z] = new List<int>();
            for (int j = 0; j < buckets[x, y, z].Count; j++)
            {
                Vector3 to = newVertices[buckets[x, y, z][j]] - oldVertices[i];
                // The first stored vertex within range is used, so the result depends on the order
                // of the vertices.
                if (Vector3.SqrMagnitude(to) < threshold * threshold)
                {
                    newIndex = buckets[x, y, z][j];
                    break;
                }
            }
            // If new, create a new vertex
            if (newIndex == -1)
            {
                newVertices[newSize] = oldVertices[i];
                buckets[x, y, z].Add(newSize);
                old2new[i] = newSize;
                newSize++;
            }
            // If not new, link to the index of vertex found
            else
            {
                old2new[i] = newIndex;
            }
        }

        // Make new triangles
        int[] oldTris = mesh.triangles;
        int[] newTris = new int[oldTris.Length];
        for (int i = 0; i < oldTris.Length; i++)
        {
            newTris[i] = old2new[oldTris[i]];
        }

        // The array is cut down to the unique vertices. UVs, colours and other attributes are
        // dropped when the mesh is cleared.
        Vector3[] temp = new Vector3[newSize];
        for (int i = 0; i < newSize; i++)
        {
            temp[i] = newVertices[i];
        }

        // Clear comes first so that setting fewer vertices does not clash with the old triangles.
        mesh.Clear();
        mesh.vertices = temp;
        mesh.triangles = newTris;
        mesh.RecalculateNormals();
        return mesh;
    }
}
