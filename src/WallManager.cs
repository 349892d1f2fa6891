/*
 * Places four thin box colliders just outside a given rectangle as its boundary walls, each one
 * spanning the full side of the rectangle.
 */
using UnityEngine;

public class WallManager : Singleton<WallManager>  {
    private const float _offset = 30;
	
	public GameObject _wallTop;
	public GameObject _wallBot;
	public GameObject _wallLeft;
	public GameObject _wallRight;

	public void UpdateWallPositions(Rect rect){
		_wallTop.GetComponent<BoxCollider2D> ().size = new Vector2 (rect.width * 1, 0.1f);
		_wallBot.GetComponent<BoxCollider2D> ().size = new Vector2 (rect.width * 1, 0.1f);
		_wallRight.GetComponent<BoxCollider2D> ().size = new Vector2 (0.1f, rect.height * 1);
		_wallLeft.GetComponent<BoxCollider2D> ().size = new Vector2 (0.1f, rect.height * 1);
		// Each wall is centred on its side and pushed 30 units outward. For a rectangle from x 0
		// to 100, the right wall sits at x 130, halfway up the rectangle's height.
		_wallTop.GetComponent<Model> ().Position = new Vector3 (rect.xMin + rect.width * 0.5f, rect.yMax + _offset);
		_wallBot.GetComponent<Model> ().Position = new Vector3 (rect.xMin + rect.width * 0.5f, rect.yMin - _offset);
		_wallRight.GetComponent<Model> ().Position = new Vector3 (rect.xMax + _offset, rect.yMin + rect.height* 0.5f);
		_wallLeft.GetComponent<Model> ().Position = new Vector3 (rect.xMin - _offset, rect.yMin + rect.height* 0.5f);
	}

	void Start () {
	}
	

	void Update () {
	}
}
