/*
 * Warms up the assigned shader variants on Awake, skipping a collection that is already warmed.
 */
using UnityEngine;

public class ShaderVariantsLoader : MonoBehaviour
{
    public ShaderVariantCollection shaderVariantCollection;

    private void Awake()
    {
        if (!shaderVariantCollection.isWarmedUp)
            shaderVariantCollection.WarmUp();
    }
}
