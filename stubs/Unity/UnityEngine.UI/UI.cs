// Stand-in for UnityEngine.UI (uGUI): graphics and controls that hold what the code sets.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		Material m_Material;

		public Color color { get => m_Color; set => m_Color = value; }

		// The graphic's own material, made on first use when none is set.
		public virtual Material material
		{
			// Unity returns the shared default UI material without storing it; here each graphic
			// keeps a new one of its own, so changing it affects only this graphic.
			get => m_Material ??= new Material(Shader.Find("UI/Default"));
			set => m_Material = value;
		}
	}

	public class Text : Graphic
	{
		[SerializeField] string m_Text = "";
		public virtual string text { get => m_Text; set => m_Text = value; }
	}

	public class Image : Graphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;
		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
	}

	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;
		public bool interactable { get => m_Interactable; set => m_Interactable = value; }
	}

	public class Button : Selectable
	{
	}

	public class Toggle : Selectable
	{
		[SerializeField] bool m_IsOn;
		public bool isOn { get => m_IsOn; set => m_IsOn = value; }
	}

	public class InputField : Selectable
	{
		[SerializeField] string m_Text = "";
		public string text { get => m_Text; set => m_Text = value ?? ""; }
	}

	public class CanvasScaler : UIBehaviour { }
}
