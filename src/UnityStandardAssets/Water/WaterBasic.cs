/*
 * Scrolls a water material each frame by writing a wave offset built from time, wave speed and
 * wave scale, with each component wrapped into the range 0 to 1.
 */
using UnityEngine;

namespace UnityStandardAssets.Water
{
    [ExecuteInEditMode]
    public class WaterBasic : MonoBehaviour
    {
        void Update()
        {
            Renderer r = GetComponent<Renderer> ();
            if (!r)
                return;

            Material mat = r.sharedMaterial;
            if (!mat)
                return;

            Vector4 waveSpeed = mat.GetVector("WaveSpeed");
            float waveScale = mat.GetFloat("_WaveScale");

            float t = Time.time / 20f;

            Vector4 offset = waveSpeed * (t * waveScale);
            // Example: WaveSpeed.x 2, scale 0.5 and time 30 s give t 1.5 and an offset of 1.5,
            // which Repeat wraps to 0.5.
            Vector4 offsetClamped = new Vector4(Mathf.Repeat(offset.x, 1.0f), Mathf.Repeat(offset.y, 1.0f), Mathf.Repeat(offset.z, 1.0f), Mathf.Repeat(offset.w, 1.0f));

            mat.SetVector("_WaveOffset", offsetClamped);
        }
    }
}
