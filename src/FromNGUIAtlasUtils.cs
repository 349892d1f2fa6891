using UnityEngine;

public static class FromNGUIAtlasUtils
{
	/// <summary>
	/// A Sprite cut from the atlas texture at the named sprite's rectangle. NGUI counts y from the
	/// top of the texture, Unity from the bottom. The pivot is the centre.
	/// </summary>
	public static Sprite GetSpriteFromNguiAtlas(UIAtlas atlas, string spriteName)
	{
		UISpriteData data = atlas.GetSprite(spriteName);
		Texture2D texture = (Texture2D)atlas.texture;
		Rect rect = new Rect(data.x, texture.height - data.y - data.height, data.width, data.height);
		return Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f), 100f);
	}
}
