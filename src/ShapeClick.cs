/*
 * Forwards clicks on this object's collider to its Shape, after toggling the collider off and on
 * once at start.
 */
using UnityEngine;

public class ShapeClick : MonoBehaviour
{
    public Shape shape;

    private void Start()
    {
        Collider col = GetComponent<Collider>();
        if (col)
        {
            col.enabled = false;
            col.enabled = true;
        }
    }
    public void OnMouseUpAsButton()
    {
        shape.OnClick();
    }
}
