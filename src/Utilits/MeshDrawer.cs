/*
 * Draws each child of board named "mesh" as a GPU instance of meshes[0] with one material. It then
 * deactivates those children so that only the instanced copies render.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Utilits
{
    public class MeshDrawer : MonoBehaviour {
        public Mesh[] meshes;
        public Material material;
        public Transform board;
        List<MeshFilter> aqueducts;
        List<Matrix4x4> matrices;


        private void Start()
        {
            MeshFilter [] meshFilters = board.GetComponentsInChildren<MeshFilter>();
            aqueducts = new List<MeshFilter>();
            matrices = new List<Matrix4x4>();


            foreach (MeshFilter mf in meshFilters)
            {
                if (mf.name == "mesh")
                {
                    aqueducts.Add(mf);
                    // Matrices are captured once here, so a child that moves later is still drawn
                    // where it stood at Start.
                    matrices.Add(mf.transform.localToWorldMatrix);
                }
            }
        }

        void Update()
        {
            Graphics.DrawMeshInstanced(meshes[0], 0, material, matrices);
            
            for (int i = 0; i < aqueducts.Count; ++i)
            {
                aqueducts[i].gameObject.SetActive(false);
            }
        }
    }
}
