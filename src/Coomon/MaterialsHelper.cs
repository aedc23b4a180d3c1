/*
 * Rotates four direction vectors around the Y axis by the material's _Rotation angle. When the
 * inspector button is pressed, it writes the results into _VectorFront, _VectorBack, _VectorLeft
 * and _VectorRight. Each Calc call reads the angle again and leaves the latest sine and cosine in
 * sinCos.
 */
using UnityEngine;
using Sirenix.OdinInspector;

namespace Coomon
{
    public class MaterialsHelper : MonoBehaviour
    {
        public Material material;
        public Vector2 sinCos;
        
        [Button("UpdateMaterialVectors", ButtonSizes.Small)]
        void UpdateMaterialVectors()
        {
            material.SetVector("_VectorFront", Calc(vectorFront));
            material.SetVector("_VectorBack", Calc(vectorBack));
            material.SetVector("_VectorLeft", Calc(vectorLeft));
            material.SetVector("_VectorRight", Calc(vectorRight));
        }

        /// <summary>
        /// Rotates in the XZ plane and keeps Y. For _Rotation 90, sin is 1 and cos is 0, so
        /// (-1,0,0) becomes (0,0,-1). The returned w is 0.
        /// </summary>
        Vector3 Calc(Vector3 vectorIn)
        {
            var angle = material.GetFloat("_Rotation") * Mathf.PI / 180f;
            var sin = Mathf.Sin(angle);
            var cos = Mathf.Cos(angle);
            sinCos = new Vector2(sin, cos);
            var x = cos * vectorIn.x - sin * vectorIn.z;
            var z = sin * vectorIn.x + cos * vectorIn.z;
            var y = vectorIn.y;
            return new Vector4(x, y, z);
        }
        
        // Сам угол 
        public float angle = 45f;

    [SerializeField] Vector3 vectorFront = new Vector3(-1f, 0f, 0f);
    [SerializeField] Vector3 vectorBack = new Vector3(1f, 0f, 0f);
    [SerializeField] Vector3 vectorLeft = new Vector3(0f, 0f, 1f);
    [SerializeField] Vector3 vectorRight = new Vector3(0f, 0f, -1f);
    }
}
