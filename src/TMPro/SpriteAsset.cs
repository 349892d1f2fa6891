/*
 * Serializable data for a sprite sheet used in text. Glyph and sprite records hold position, size,
 * offsets and advance, and a ScriptableObject holds the sheet texture, material and sprite list
 * and notifies listeners when it is edited.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


namespace TMPro
{
    // Implement as a class instead of struct as this gets around the limitation on structures containing references.
    [Serializable]
    public class GlyphInfo
    {
        public int id;
        public float x;
        public float y;
        public float width;
        public float height;
        public float xOffset;
        public float yOffset;
        public float xAdvance;
    }


    [Serializable]
    public class SpriteInfo
    {
        /// <summary>
        /// Per-sprite layout record; unlike GlyphInfo it also keeps a name, pivot, scale and a
        /// reference to the Sprite itself.
        /// </summary>
        public int id;
        public string name;
        public float x;
        public float y;
        public float width;
        public float height;
        public Vector2 pivot;
        public float xOffset;
        public float yOffset;
        public float xAdvance;
        public float scale;

        public Sprite sprite;
    }


    public class SpriteAsset : ScriptableObject
    {
        public Texture spriteSheet;
        public Material material;

        public List<SpriteInfo> spriteInfoList;

        private List<Sprite> m_sprites;


        void OnEnable()
        {
        }


        public void AddSprites(string path)
        {

        }


        void OnValidate()
        {
            // Notify objects using this sprite asset
            TMPro_EventManager.ON_SPRITE_ASSET_PROPERTY_CHANGED(true, this);
        }
    }
}
