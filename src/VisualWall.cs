/*
 * Keeps a wall's view in step with its model and derives its two end points along the collider's
 * longer side, plus the unit direction between them.
 */
using UnityEngine;

public class VisualWall : Visual {

    [HideInInspector]
    public Vector3[] _collisionPoints = new Vector3[2];
    [HideInInspector]
    public Vector3 _buildDirection = Vector3.zero;

    // Use this for initialization
    void Start () {
        VisualInited = true;
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public override void OnPositionChanged()
    {
        transform.localPosition = new Vector3(_model.Position.x, _model.Position.y, 0);
        // Collider size is used as it stands, without the transform's scale.
        var colider = GetComponent<BoxCollider2D>();
        
        // Example: size (4,1) at (0,0) gives points (2,0) and (-2,0) and direction (1,0). A square
        // collider takes the vertical branch.
        if(colider.size.x > colider.size.y)
        {
            _collisionPoints[0] = new Vector3(_model.Position.x + colider.size.x / 2, _model.Position.y, 0);
            _collisionPoints[1] = new Vector3(_model.Position.x - colider.size.x / 2, _model.Position.y, 0);
        } else
        {
            _collisionPoints[0] = new Vector3(_model.Position.x, _model.Position.y + colider.size.y / 2, 0);
            _collisionPoints[1] = new Vector3(_model.Position.x, _model.Position.y - colider.size.y / 2, 0);
        }

        _buildDirection = (_collisionPoints[0] - _collisionPoints[1]).normalized;
    }
}
