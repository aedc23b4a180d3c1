/*
 * Caches the MeshFilter's shared mesh at Awake so RestoreOriginalMesh can put that same mesh back
 * after it is swapped. Awake must run before restoring.
 */
using UnityEngine;

namespace Board.Shapes
{
    public class ShapeMesh : MonoBehaviour
    {
        [System.NonSerialized] public MeshFilter meshFilter;
        [System.NonSerialized] public MeshRenderer meshRenderer;

        private Mesh mesh;

        private void Awake()
        {
            meshFilter = GetComponent<MeshFilter>();
            meshRenderer = GetComponent<MeshRenderer>();

            mesh = meshFilter.sharedMesh;
        }

        public void RestoreOriginalMesh()
        {
            meshFilter.sharedMesh = mesh;
        }
    }
}
