/*
 * Overrides the bottom colour and bleed on this renderer's own material instance at start,
 * skipping a fully transparent colour or a zero vector.
 */
using UnityEngine;
public class AqueductMaterialAdjuster : MonoBehaviour
{
    [SerializeField] Color bottomBleedColor;
    [SerializeField] Vector3 bottomBleed;
    void Start()
    {
        var mat = GetComponent<MeshRenderer>().material;
        if (bottomBleedColor.a != 0)
            mat.SetColor("_ColorBottom", bottomBleedColor);
        if (bottomBleed != Vector3.zero)
            mat.SetVector("_BottomBleed", bottomBleed);
    }
}
