/*
 * Base component for a pipe piece: it holds the piece's shape type and water references, passes
 * rotation start and finish notifications on to subscribers, and finds the piece's connectors
 * among its children. Cells and the board call GetExits to mark starter and final connectors.
 */
using UnityEngine;
using DigitalRuby.PyroParticles;
using EZ_Pooling;
using Water;


public abstract class AbstractShape : MonoBehaviour {
    public ShapeTypeEnum ShapeType;
    public Water.WaterMeshAnim RefWaterAnim;
    public WaterFilling waterFilling;
    public delegate void RotateFinishDelegate (Shape shape, RotationType rotationType);
    public event RotateFinishDelegate RotateFinishEvent;
    public delegate void RotateStartDelegate (Shape shape);
    public event RotateStartDelegate RotateStartEvent;

    public virtual void FinishRotateEvent (Shape shape, RotationType rotationType) {
        // Raising an event with no subscribers would throw a NullReferenceException, so the null
        // check skips it.
        if (RotateFinishEvent != null)
            RotateFinishEvent (shape, rotationType);
    }

    public virtual void StartRotateEvent (Shape shape) {
        if (RotateStartEvent != null)
            RotateStartEvent (shape);
    }

    public virtual ModuleConnector[] GetExits()
    {
        return GetComponentsInChildren<ModuleConnector>();
    }
}
