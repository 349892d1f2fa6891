/*
 * At start, paints every vertex of each mesh in meshs with the color at the same index in colors,
 * and fills UV channel 1 with random pairs between 0.1 and 1. colors needs at least as many
 * entries as meshs.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColorSetter : MonoBehaviour {


    public MeshFilter[] meshs;
    public Color[] colors;

	// Use this for initialization
	void Start () {
        for (int i = 0; i < meshs.Length; i++)
        {
            Color[] colors_ = new Color[meshs[i].mesh.vertexCount];
            List<Vector2> uvs = new List<Vector2>();
            for (int j = 0; j < colors_.Length; j++)
            {
                colors_[j] = colors[i];
                uvs.Add(new Vector2(Random.Range(0.1f, 1f), Random.Range(0.1f, 1f)));
            }
            meshs[i].mesh.colors = colors_;
            meshs[i].mesh.SetUVs(1, uvs);
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
