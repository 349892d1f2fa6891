// Stand-in for NGUI's UIGrid: lays its active children out in rows of cells.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;

	// Children in sibling order, inactive ones left out when hideInactive.
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		return list;
	}

	// Child i goes to cell (i % maxPerLine, i / maxPerLine), x to the right and y downwards; maxPerLine 0 is one line.
	public void Reposition()
	{
		List<Transform> list = GetChildList();
		for (int i = 0; i < list.Count; i++)
		{
			int along = maxPerLine > 0 ? i % maxPerLine : i;
			int across = maxPerLine > 0 ? i / maxPerLine : 0;
			int x = arrangement == Arrangement.Horizontal ? along : across;
			int y = arrangement == Arrangement.Horizontal ? across : along;
			float z = list[i].localPosition.z;
			list[i].localPosition = new Vector3(x * cellWidth, -y * cellHeight, z);
		}
	}

	void Start() { Reposition(); enabled = false; }

	// The game enables the grid after filling it: the next frame lays it out once.
	void Update() { Reposition(); enabled = false; }
}
