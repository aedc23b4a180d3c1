/*
 * An inner board cell. Setting its type destroys its children and, unless the type is Empty,
 * creates the CellPrefabs entry whose Shape has the requested type, parented and aligned to the
 * cell. For an Out link the connector farther from the world origin is marked final; for an In
 * link it is marked starter.
 */
using System.Linq;
using UnityEngine;
using EZ_Pooling;

public class Cell
    : AbstractCell {

    public GameObject[] CellPrefabs;
    private Color GizmoColor;

    // Start is called before the first frame update
    private void Start () {
        base.Start ();
    }

    public override void UpdateShapeType () {

        // Rebuilds the child shape from the current fields.
        SetType (ShapeType, LinkType);
    }

    public override void SetType (ShapeTypeEnum pShapeType, LinkTypeEnum linkType) {

        this.ShapeType = pShapeType;
        this.LinkType = linkType;

        // Same backward DestroyImmediate loop as BorderCell, so every child is removed.
        for (int i = transform.childCount - 1; i >= 0; i--) {
            DestroyImmediate (transform.GetChild (i).gameObject);
        }

        if(pShapeType != ShapeTypeEnum.Empty)
        {
        // Matching reads the Shape component, so every CellPrefabs entry must carry one at its
        // root.
        var obj = Instantiate(CellPrefabs.FirstOrDefault(c => c.GetComponent<Shape>().ShapeType == pShapeType));

        if(obj != null)
        {
            // The pose is copied before parenting, and SetParent keeps the world pose, so the
            // shape lines up with the cell.
            obj.transform.position = gameObject.transform.position;
            obj.transform.rotation = gameObject.transform.rotation;
            obj.transform.SetParent(gameObject.transform);

            if(LinkType == LinkTypeEnum.Out)
            {
                var exits = obj.GetComponentInChildren<AbstractShape>().GetExits();
                // The exit farther from the world origin gets the mark; exits 0 and 1 must exist.
                var isFirst = Vector3.Magnitude(exits[0].transform.position) > Vector3.Magnitude(exits[1].transform.position);
                exits[0].IsFinal = isFirst;
                exits[1].IsFinal = !isFirst;
            }
            else if(LinkType == LinkTypeEnum.In)
            {
                
                var exits = obj.GetComponentInChildren<AbstractShape>().GetExits();
                var isFirst = Vector3.Magnitude(exits[0].transform.position) > Vector3.Magnitude(exits[1].transform.position);
                exits[0].IsStarter = isFirst;
                exits[1].IsStarter = !isFirst;
            }
        }
        
        }
    }

    public override void OnDrawGizmos () {
        // White separates inner cells from the yellow border cells.
        Gizmos.color = Color.white;
        base.OnDrawGizmos ();
    }
}
