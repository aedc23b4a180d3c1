/*
 * Each physics step, casts a ray from every active touch into the layers in touchInputMask and
 * logs the touch count whenever something is hit.
 */
using UnityEngine;


public class TouchInput : MonoBehaviour
{
    RaycastHit hit;

    public LayerMask touchInputMask;

    void FixedUpdate()
    {
        if (Input.touchCount > 0)
        {
            foreach (Touch touch in Input.touches)
            {
                // Only the layers in touchInputMask can be hit.
                if (Physics.Raycast(Camera.main.ScreenPointToRay(touch.position), out hit, Mathf.Infinity, touchInputMask))
                {
                    Debug.Log("Touches couunt: " + Input.touchCount);
                    // Checking of further touches stops at the first hit object without an
                    // IControl component.
                    if (hit.collider.transform.gameObject.GetComponent<IControl>() == null)
                        return;
                }
            }
        }
    }
}
