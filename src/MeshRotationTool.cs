/*
 * An inspector button that, for each direct child, swaps the local Euler y and z and zeros x; for
 * example, (10, 90, 0) becomes (0, 0, 90).
 */
using Sirenix.OdinInspector;
using UnityEngine;
public class MeshRotationTool : MonoBehaviour
{
    [Button(name: "Swap z-y")]
    public void SwapZY()
    {
        for(int i = 0; i < transform.childCount; i++)
        {
            var euler = transform.GetChild(i).transform.localEulerAngles;
            Vector3 temp = new Vector3();
            temp.x = 0;
            temp.y = euler.z;
            temp.z = euler.y;
            transform.GetChild(i).transform.localEulerAngles = temp;
        }
    }
}
