// Stand-in for TextMesh Pro: the 3D text component (holds text, colour, size) and the event hub the vendored SpriteAsset notifies.
using UnityEngine;

namespace TMPro
{
	public class TextMeshPro : MonoBehaviour
	{
		[SerializeField] string m_text = "";
		[SerializeField] Color m_color = Color.white;
		[SerializeField] float m_fontSize = 36f;

		public string text { get => m_text; set => m_text = value; }
		public Color color { get => m_color; set => m_color = value; }
		public float fontSize { get => m_fontSize; set => m_fontSize = value; }
	}

	public static class TMPro_EventManager
	{
		public static event System.Action<bool, Object> SPRITE_ASSET_PROPERTY_EVENT;

		public static void ON_SPRITE_ASSET_PROPERTY_CHANGED(bool isChanged, Object obj) => SPRITE_ASSET_PROPERTY_EVENT?.Invoke(isChanged, obj);
	}
}
