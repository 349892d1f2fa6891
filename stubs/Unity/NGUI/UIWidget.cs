// Stand-in for NGUI's UIWidget and its kinds (UILabel, UIBasicSprite, UISprite, UITexture): they hold what the code sets.
using UnityEngine;

public class UIWidget : UIRect
{
	[SerializeField] Color mColor = Color.white;
	[SerializeField] int mWidth = 100;
	[SerializeField] int mHeight = 100;

	public Color color { get => mColor; set => mColor = value; }
	public override float alpha { get => mColor.a; set => mColor.a = value; }
	/// <summary>
	/// Width and height are stored exactly as given here; NGUI's setters raise values below the
	/// widget's minimum size and mark the widget to be redrawn.
	/// </summary>
	public int width { get => mWidth; set => mWidth = value; }
	public int height { get => mHeight; set => mHeight = value; }

	public void SetDimensions(int w, int h) { width = w; height = h; }

	public virtual void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
	}
}

public class UILabel : UIWidget
{
	public enum Effect { None, Outline8 }

	[SerializeField] string mText = "";
	[SerializeField] Effect mEffectStyle = Effect.None;
	public string text { get => mText; set => mText = value; }
	public Effect effectStyle { get => mEffectStyle; set => mEffectStyle = value; }
}

public abstract class UIBasicSprite : UIWidget
{
	[SerializeField] float mFillAmount = 1f;
	public float fillAmount { get => mFillAmount; set => mFillAmount = Mathf.Clamp01(value); }
}

public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;
	public UIAtlas atlas { get => mAtlas; set => mAtlas = value; }
	public string spriteName { get => mSpriteName; set => mSpriteName = value; }

	// Takes the size of the atlas sprite.
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UISpriteData sd = atlas != null ? atlas.GetSprite(spriteName) : null;
		if (sd != null) SetDimensions(sd.width, sd.height);
	}
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;
	[SerializeField] bool mFixedAspect;
	public Texture mainTexture { get => mTexture; set => mTexture = value; }
	public bool fixedAspect { get => mFixedAspect; set => mFixedAspect = value; }

	// Takes the size of the texture.
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mainTexture != null) SetDimensions(mainTexture.width, mainTexture.height);
	}
}
