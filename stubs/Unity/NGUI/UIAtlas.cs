// Stand-in for NGUI's UIAtlas and UISpriteData: a texture with named rectangles (sprites) in it.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int x;
	public int y;
	public int width;
	public int height;
}

public class UIAtlas : MonoBehaviour
{
	[SerializeField] Material mMaterial;
	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();

	public Material spriteMaterial { get => mMaterial; set => mMaterial = value; }
	public List<UISpriteData> spriteList { get => mSprites; set => mSprites = value; }
	public Texture texture => mMaterial != null ? mMaterial.mainTexture : null;

	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (UISpriteData sd in mSprites) if (sd.name == name) return sd;
		return null;
	}
}
