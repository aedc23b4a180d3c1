/*
 * A border-ring cell. Each SetType destroys its children and, unless the type is Empty, creates
 * the prefab whose shape type matches, aligned to the cell. For an In or Out link it then marks
 * one of the shape's two connectors as starter or final.
 */
using System;
using System.Linq;
using UnityEngine;
using EZ_Pooling;

public class BorderCell
    : AbstractCell {

    public GameObject[] CellPrefabs;
    /// <summary>
    /// Rebuilds the child shape from the current field values.
    /// </summary>
    public override void UpdateShapeType () {
        SetType (ShapeType, LinkType);
    }

    public override void SetType (ShapeTypeEnum Type, LinkTypeEnum linkType) {
        this.ShapeType = Type;
        this.LinkType = linkType;

        // DestroyImmediate takes effect at once, so the loop runs backwards to reach every child.
        for (int i = transform.childCount - 1; i >= 0; i--) {
            DestroyImmediate (transform.GetChild (i).gameObject);
        }

        if(Type != ShapeTypeEnum.Empty)
        {
        // FirstOrDefault yields null when no prefab matches, so CellPrefabs needs an entry for
        // every non-empty type a border uses.
        var obj = Instantiate(CellPrefabs.FirstOrDefault(c => c.GetComponent<AbstractShape>().ShapeType == Type));

        obj.transform.position = gameObject.transform.position;
        obj.transform.SetParent(gameObject.transform);
        obj.transform.rotation = gameObject.transform.rotation;

        var shape = obj.GetComponentInChildren<AbstractShape>();

        if(this.LinkType == LinkTypeEnum.Out)
        {
            var exits = shape.GetExits();
            // Distances are measured from the world origin, and the farther exit gets the mark;
            // exits 0 and 1 must both exist.
            var isFirst = Vector3.Magnitude(exits[0].transform.position) > Vector3.Magnitude(exits[1].transform.position);
            exits[0].IsFinal = isFirst;
            exits[1].IsFinal = !isFirst;


        }
        else if(this.LinkType == LinkTypeEnum.In)
        {
            var exits = shape.GetExits();
            var isFirst = Vector3.Magnitude(exits[0].transform.position) > Vector3.Magnitude(exits[1].transform.position);
            exits[0].IsStarter = isFirst;
            exits[1].IsStarter = !isFirst;
        }

        }
    }

    public override void OnDrawGizmos () {
        Gizmos.color = Color.yellow;
        // Sets the border colour before the base class draws.
        base.OnDrawGizmos ();
    }
}
