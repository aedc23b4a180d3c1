/*
 * Merges the meshes of all ShapeMesh pieces under the board holder into one mesh and animates a
 * single piece's turn by moving its vertices inside that merged mesh. BoardManager's
 * loading-finished and restart events rebuild the merged mesh. Each rebuild hides every piece's
 * own renderer and records where each piece's vertices start. RotateShapeMesh then runs a
 * coroutine that applies per-frame rotation and lift deltas to that vertex range, so it relies on
 * a build having already run.
 */
using Board.Shapes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoardBatching : MonoBehaviour
{
    public BoardManager boardManager;
    public bool boardBatching = true;
    List<GameObject> gos;
    ShapeMesh[] shapeMeshes;
    MeshFilter meshFilter;
    MeshRenderer meshRenderer;

    /// <summary>
    /// Prefix sums of vertex counts: piece i owns the merged vertices from indicesGroups[i] up to,
    /// but not including, indicesGroups[i+1].
    /// </summary>
    int[] indicesGroups;

    /// <summary>
    /// Copies of the merged mesh's vertices and normals. A rotation edits them and writes them back
    /// whole on every frame.
    /// </summary>
    Vector3[] vertices;
    Vector3[] normals;
    void Awake()
    {
        if (boardBatching)
        {
            // The rebuild events are subscribed only when batching is on.
            boardManager.BoardLoadingFinishedEvent += InitialBatchBoard;
            boardManager.RestartEvent += InitialBatchBoard;
        }
    }

    private void Start()
    {
        if(boardBatching)
        {
            if(shapeMeshes == null)
                GetShapeMeshes();
        }
    }

    void GetShapeMeshes()
    {
        // The piece list is cached once, so a rebuild reuses it rather than searching again.
        shapeMeshes = BoardManager.Instance.boardHolder.GetComponentsInChildren<ShapeMesh>();
    }

    void InitialBatchBoard()
    {
        gos = new List<GameObject>();

        if (shapeMeshes == null)
            GetShapeMeshes();

        var combines = new CombineInstance[shapeMeshes.Length];
        indicesGroups = new int[shapeMeshes.Length+1];
        indicesGroups[0] = 0;
        for (int i = 0; i < shapeMeshes.Length; i++)
        {
            combines[i].mesh = shapeMeshes[i].meshFilter.sharedMesh;
            // Baking each piece's local-to-world matrix puts the merged vertices in world
            // coordinates, which is why a piece's world position works as its pivot during
            // rotation.
            combines[i].transform = shapeMeshes[i].meshFilter.transform.localToWorldMatrix;
            shapeMeshes[i].meshRenderer.enabled = false;
            // Example: pieces with 24 and 36 vertices give indicesGroups {0, 24, 60}.
            indicesGroups[i + 1] = indicesGroups[i] + shapeMeshes[i].meshFilter.sharedMesh.vertexCount;
        }

        // The merged mesh of the previous build is released before a new one replaces it.
        if (meshFilter != null)
            Destroy(meshFilter.sharedMesh);
        meshFilter = BoardManager.Instance.boardHolder.gameObject.GetComponent<MeshFilter>();
        meshRenderer = BoardManager.Instance.boardHolder.gameObject.GetComponent<MeshRenderer>();

        meshFilter.sharedMesh = new Mesh();
        // The flags merge everything into one sub-mesh and apply the matrices.
        meshFilter.sharedMesh.CombineMeshes(combines, true, true);

        meshRenderer.enabled = true;

        vertices = meshFilter.sharedMesh.vertices;
        normals = meshFilter.sharedMesh.normals;
    }
    public void RotateShapeMesh(GameObject objectToRotate, bool cw)
    {
        if (boardBatching)
        {
            StartCoroutine(RotationAnim(objectToRotate, cw));
        }
    }

    IEnumerator RotationAnim(GameObject objectToRotate, bool cw)
    {
        var shapeMesh = objectToRotate.GetComponentInChildren<ShapeMesh>();
        objectToRotate = shapeMesh.gameObject;

        // The index is one past the piece's position, so its range runs from
        // indicesGroups[index-1] to indicesGroups[index].
        int index = System.Array.IndexOf(shapeMeshes, shapeMesh) + 1;

        Vector3 center = shapeMesh.transform.position;
        float duration = Style.Instance.style.rotationDuration;
        float elapsed = 0;
        Vector3 rot = transform.rotation.eulerAngles;

        float prevRotProgress = 0;

        Vector3 displacement = Vector3.zero;
        float prevDisplacement = 0;
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // The clamp makes the last frame evaluate the curves at exactly 1, so the total turn
            // is 90 degrees times the curve's end value.
            if (elapsed > duration)
                elapsed = duration;

            float rotProgressTemp = Style.Instance.style.rotationCurve.Evaluate(Mathf.Clamp01(elapsed / duration)) * 90 * (cw ? 1 : -1);
            // Only the change since the previous frame is applied, because the vertices keep
            // earlier frames' edits. Example: curve angles of 20 and then 30 rotate by 10 on the
            // second frame.
            rot.y = rotProgressTemp - prevRotProgress;

            float displaceProgressTemp = Style.Instance.style.liftCurve.Evaluate(Mathf.Clamp01(elapsed / duration)) * Style.Instance.style.liftHeight;
            displacement.y = displaceProgressTemp - prevDisplacement;

            Quaternion rotation = Quaternion.Euler(rot);

            for(int i = indicesGroups[index - 1]; i < indicesGroups[index]; ++i)
            {
                // Vertices turn about the piece centre and shift by the lift delta; normals are
                // only rotated.
                vertices[i] = rotation * (vertices[i] - center) + center + displacement;
                normals[i] = rotation * (normals[i]);
            }

            meshFilter.sharedMesh.vertices = vertices;
            meshFilter.sharedMesh.normals = normals;

            prevRotProgress = rotProgressTemp;
            prevDisplacement = displaceProgressTemp;
            yield return null;
        }
    }

    public void AddToBatch(GameObject objectToAdd)
    {
    }

    private void RebuildBatch()
    {
        if (boardBatching)
        {
            for (int i = 0; i < shapeMeshes.Length; i++)
            {
                shapeMeshes[i].RestoreOriginalMesh();
            }
            StaticBatchingUtility.Combine(gos.ToArray(), BoardManager.Instance.boardHolder.gameObject);
        }
    }
}
