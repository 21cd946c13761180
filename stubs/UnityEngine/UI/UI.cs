// Stands in for the Unity UI library (UnityEngine.UI): components that hold their values; Button and Toggle carry real events.
using UnityEngine.Events;

namespace UnityEngine.UI {
	[System.Serializable]
	public class AnimationTriggers {
		public string normalTrigger = "Normal", pressedTrigger = "Pressed";
	}

	public abstract class Graphic : MonoBehaviour {
		public Color color = Color.white;
		public Material material;
		public RectTransform rectTransform => transform as RectTransform;
	}

	public class Image : Graphic {
		public Sprite sprite;
		/// <summary>
		/// A plain field here, so values outside 0 to 1 are kept, unlike Unity, which clamps
		/// fillAmount.
		/// </summary>
		public float fillAmount = 1;
	}

	public class Text : Graphic {
		[SerializeField] string m_Text = "";
		/// <summary>Null reads back as "", as in Unity.</summary>
		public string text { get => m_Text; set => m_Text = value ?? ""; }
	}

	public class Selectable : MonoBehaviour {
		public bool interactable = true;
		public AnimationTriggers animationTriggers = new AnimationTriggers();
	}

	public class Button : Selectable {
		public class ButtonClickedEvent : UnityEvent { }
		ButtonClickedEvent m_OnClick;
		/// <summary>Not serialized: each button, clone or not, starts with no listeners.</summary>
		public ButtonClickedEvent onClick => m_OnClick ??= new ButtonClickedEvent();
	}

	public class Toggle : Selectable {
		public class ToggleEvent : UnityEvent<bool> { }
		ToggleEvent m_OnValueChanged;
		[SerializeField] bool m_IsOn;
		public ToggleEvent onValueChanged => m_OnValueChanged ??= new ToggleEvent();

		/// <summary>A change calls onValueChanged.</summary>
		public bool isOn {
			get => m_IsOn;
			set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
		}
	}

	public class InputField : Selectable {
		/// <summary>
		/// A plain field: setting it raises no value-changed event and keeps null, unlike Unity's
		/// text property.
		/// </summary>
		public string text = "";
	}

	public class ScrollRect : MonoBehaviour {
		public RectTransform content;
		/// <summary>
		/// Only held here; in Unity, setting it moves the content.
		/// </summary>
		public float horizontalNormalizedPosition;
	}

	public class CanvasScaler : MonoBehaviour {
		public Vector2 referenceResolution = new Vector2(800, 600);
		public float matchWidthOrHeight;
	}

	public class LayoutElement : MonoBehaviour {
		public float preferredWidth = -1;
	}

	public class ContentSizeFitter : MonoBehaviour { }
	public class GridLayoutGroup : MonoBehaviour { }

	public abstract class HorizontalOrVerticalLayoutGroup : MonoBehaviour {
		public float spacing;
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}
