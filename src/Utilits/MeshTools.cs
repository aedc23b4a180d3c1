/*
 * A component that only holds a reference to a mesh.
 */
using UnityEngine;

namespace Utilits
{
    public class MeshTools : MonoBehaviour
    {
        public Mesh mesh;
    }
}
