/*
 * Marks one opening of a pipe shape and holds its water state, starter and final flags and
 * connector type. On Awake it finds the water animation and filling among its parent's children,
 * and GetWaterLevel asks that animation for the level at this connector's type index.
 */
using UnityEngine;
using Water;

public class ModuleConnector : MonoBehaviour {
    public WaterStateEnum WaterState;
    public bool IsStarter;
    public bool IsFinal;
    public bool InRotating;
    public ModuleConnectorType type;
    public Waterfall waterfall;
    [System.NonSerialized]
    public Water.WaterMeshAnim waterMeshAnim;
    [System.NonSerialized]
    public WaterFilling waterFilling;
    public bool IsValve { get; set; }

    private void Awake () {
        // The search starts from the parent so that sibling objects are found; the connector must
        // have a parent.
        waterMeshAnim = transform.parent.GetComponentInChildren<Water.WaterMeshAnim> ();
        waterFilling = transform.parent.GetComponentInChildren<WaterFilling> ();
    }

    public bool debug;

    private void OnDrawGizmos () {
        float length = 0.5f;
        Gizmos.color = Color.blue;
        Gizmos.DrawLine (transform.position, transform.position + transform.forward * length);
        Gizmos.color = Color.red;
        Gizmos.DrawLine (transform.position, transform.position - transform.right * length);
        Gizmos.DrawLine (transform.position, transform.position + transform.right * length);
        Gizmos.color = Color.green;
        Gizmos.DrawLine (transform.position, transform.position + Vector3.up * length);
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere (transform.position, 0.05f);

        if (debug) {
            TextGizmo.Draw (transform.position, GetInstanceID ().ToString ());

        }

    }

    public float GetWaterLevel () {
        // The connector type, cast to int, selects the slot in the water animation.
        return waterMeshAnim.GetWaterLevelForConnector ((int) type);
    }

}
