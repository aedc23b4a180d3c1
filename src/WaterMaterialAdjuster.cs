/*
 * At start, sets the _TransparencyY vector on this object's skinned mesh material, unless the
 * configured value is zero.
 */
using UnityEngine;

public class WaterMaterialAdjuster : MonoBehaviour
{
    [SerializeField] private Vector3 transparency;


    private void Start()
    {
        var mat = GetComponent<SkinnedMeshRenderer>().material;
        if (transparency != Vector3.zero)
        {
            mat.SetVector("_TransparencyY", transparency);
        }
    }
}
