/*
 * Each frame, spins this object about its local axes by rotationSpeed degrees per second, scaled
 * by smoothed frame time.
 */
using UnityEngine;

public class Watermill : MonoBehaviour
{

    public Vector3 rotationSpeed = new Vector3(0f, 1f, 0f);

    // Update is called once per frame
    void Update()
    {
        transform.Rotate(rotationSpeed.x * Time.smoothDeltaTime, rotationSpeed.y * Time.smoothDeltaTime, rotationSpeed.z * Time.smoothDeltaTime);
    }
}
