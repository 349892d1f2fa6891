/*
 * Singleton holding the materials, player colours and smile sprites used to draw microbes. Start
 * fills the smile pool from an atlas. Player colours come from an id taken modulo the palette.
 * Avatar and overlay materials are built from base materials and cached by URL, with textures
 * filled in once SpriteRemoteManager finishes loading the remote sprite.
 */
using System.Collections.Generic;
using UnityEngine;

public class MicrobeSkinManager : Singleton<MicrobeSkinManager>
{
    private const int MAX_SMILES_COUNT = 9;
    private const string SMILE_ATLAS_PREFIX = "communication_smile_";
    [SerializeField]
    private UIAtlas smileAtlasContainer;
    public Material BurpSkinMaterial;
    public Material BurpMaterial;
    public Material DeadSkinMaterial;
    public Material MicrobeMaterial;
    public Material MicrobeSkinMaterial;
    public Material NormalShieldMaterial;
    public Material SuperShieldMaterial;
    public Material SpikeMaterial;
    [SerializeField]
    private List<Color> PlayerColors = new List<Color>();
    private List<Sprite> smilesSpritesPool = new List<Sprite>();
    /// <summary>
    /// Keyed by the device-specific avatar URL. An entry is added before its texture has loaded, so
    /// a caller can receive a material that gets its texture later.
    /// </summary>
    private Dictionary<string, Material> _cachedAvatarMaterials = new Dictionary<string, Material>();
    private Dictionary<string, Material> _cachedOverlayMaterials = new Dictionary<string, Material>();

    private void Start()
    {
        this.smilesSpritesPool = new List<Sprite>();
        for (int i = 1; i <= MAX_SMILES_COUNT; i++)
        {
            this.smilesSpritesPool.Add(FromNGUIAtlasUtils.GetSpriteFromNguiAtlas(this.smileAtlasContainer, SMILE_ATLAS_PREFIX + i));
        }
    }

    public static Material GetNormalShieldMaterial()
    {
        return Singleton<MicrobeSkinManager>.Instance.NormalShieldMaterial;
    }

    public static Material GetSuperShieldMaterial()
    {
        return Singleton<MicrobeSkinManager>.Instance.SuperShieldMaterial;
    }

    private Color TryGetPlayerColor(int objectId)
    {
        // Index 0 serves as the default, and ids map into 1..Count-1. With 5 colours, id 7 gives 7
        // % 4 + 1 = 4. A negative id such as -3 gives -3 % 4 + 1 = -2, which fails the range check
        // and falls back to colour 0.
        int num = objectId % (this.PlayerColors.Count - 1) + 1;
        if (num > 0 && num < this.PlayerColors.Count)
        {
            return this.PlayerColors[num];
        }
        return this.PlayerColors[0];
    }

    public static Color GetDefaultPlayerColor()
    {
        return Singleton<MicrobeSkinManager>.Instance.PlayerColors[0];
    }

    public static Color GetPlayerColor(int objectId)
    {
        return Singleton<MicrobeSkinManager>.Instance.TryGetPlayerColor(objectId);
    }

    public static Color GetRandomColor()
    {
        // Random.Range with int arguments excludes the upper bound, so the id lies in 0..999.
        return Singleton<MicrobeSkinManager>.Instance.TryGetPlayerColor(Random.Range(0, 1000));
    }

    public Sprite GetSmileSprite(int index)
    {
        // Out-of-range indices return the first or last smile instead of failing. The pool starts
        // empty and is filled only in Start, so this depends on Start having run.
        index = Mathf.Clamp(index, 1, MAX_SMILES_COUNT);
        return this.smilesSpritesPool[index - 1];
    }

    public Material GetPlayerMaterial(int index)
    {
        AvatarDefinition avatarDefinition = Singleton<DefinitionsManager>.Instance.avatarsDefinition.avatars[index.ToString()];
        // The lookup uses the URL rather than the index, so avatars that share a URL also share
        // one material.
        if (this._cachedAvatarMaterials.ContainsKey(avatarDefinition.GetAvatarUrlByDevice()))
        {
            return this._cachedAvatarMaterials[avatarDefinition.GetAvatarUrlByDevice()];
        }
        Material material = new Material(this.MicrobeMaterial);
        material.name = "MicrobeSkinMaterial(Generated)";
        // The entry is stored before the load request so that OnAvatarLoaded can find it by URL
        // when the sprite arrives.
        this._cachedAvatarMaterials.Add(avatarDefinition.GetAvatarUrlByDevice(), material);
        SpriteRemoteManager.SetupRemoteSprite(avatarDefinition.GetAvatarUrlByDevice(), OnAvatarLoaded);
        return this._cachedAvatarMaterials[avatarDefinition.GetAvatarUrlByDevice()];
    }

    private void OnAvatarLoaded(Sprite sp, string url)
    {
        if (!this._cachedAvatarMaterials.ContainsKey(url))
        {
            Debug.LogError("_cachedAvatarMaterials not contains " + url);
            return;
        }
        // The cached material is updated in place, so renderers that already hold it pick up the
        // texture.
        this._cachedAvatarMaterials[url].mainTexture = sp.texture;
    }

    public void GetRemoteOverlayMaterial(string s_, System.Action<Material> c_)
    {
        if (this._cachedOverlayMaterials.ContainsKey(s_))
        {
            c_(this._cachedOverlayMaterials[s_]);
            return;
        }
        // Two requests for the same url before the first load finishes share one download, and
        // each gets its own material; the last one stays cached.
        SpriteRemoteManager.SetupRemoteSprite(s_, delegate (Sprite v, string s)
        {
            // Each overlay is a copy of the normal shield material with the downloaded texture
            // assigned to it.
            Material material = new Material(MicrobeSkinManager.GetNormalShieldMaterial());
            material.mainTexture = v.texture;
            this._cachedOverlayMaterials[s_] = material;
            c_(material);
        });
    }
}
