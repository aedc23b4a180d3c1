using UnityEngine;

namespace UnityStandardAssets.Water
{
    [ExecuteInEditMode]
    public class WaterBasic : MonoBehaviour
    {
        /// <summary>
        /// Scrolls the wave offset every frame, in edit mode as well.
        /// </summary>
        void Update()
        {
            Renderer r = GetComponent<Renderer> ();
            if (!r)
                return;

            Material mat = r.sharedMaterial;
            if (!mat)
                return;

            Vector4 v = mat.GetVector("WaveSpeed");
            float waveScale = mat.GetFloat("_WaveScale");

            // Time slowed 20 times, scaled by _WaveScale and wrapped into the range 0 to 1; for
            // example 0.3 plus 1.2 gives 0.5.
            float t = Time.time / 20f;

            Vector4 offsetClamped = v * (t * waveScale);
            Vector4 offset = new Vector4(Mathf.Repeat(offsetClamped.x, 1.0f), Mathf.Repeat(offsetClamped.y, 1.0f), Mathf.Repeat(offsetClamped.z, 1.0f), Mathf.Repeat(offsetClamped.w, 1.0f));

            mat.SetVector("_WaveOffset", offset);
        }
    }
}
