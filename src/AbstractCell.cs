/*
 * Base component for board cells that hold a shape and link type and draw a gizmo sphere half a
 * unit above themselves.
 */
using UnityEngine;

public abstract class AbstractCell : MonoBehaviour
{
	[HideInInspector] public ShapeTypeEnum ShapeType;
	[HideInInspector] public LinkTypeEnum LinkType;

	public abstract void UpdateShapeType();

	public void Start()
	{
		
	}

	public virtual void SetType(ShapeTypeEnum shape, LinkTypeEnum linkType)
	{
		// Subclasses that use SetType must override it, because the base throws.
		throw new System.Exception();
	}

	public virtual void OnDrawGizmos()
	{
		Vector3 position = this.transform.position;
		position.y += 0.5f;

		Gizmos.DrawSphere(position, 0.25f);
	}
}
