// Stand-in for UnityEngine.UI (the uGUI package): graphics, selectables, scroll rect, canvas
// scaler, raycaster and grid layout. They hold their state; nothing is drawn or laid out.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		static Material s_DefaultGraphicMaterial;
		public static Material defaultGraphicMaterial => s_DefaultGraphicMaterial ??= new Material((Shader)null) { name = "Default UI Material" };

		public virtual Color color { get; set; } = Color.white;

		// Like Unity: with no material set, the shared default UI material.
		protected Material m_Material;
		public virtual Material material
		{
			get => m_Material != null ? m_Material : defaultGraphicMaterial;
			set => m_Material = value;
		}
	}

	public class Image : Graphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }

		public Sprite sprite { get; set; }
		public Type type { get; set; } = Type.Simple;
	}

	public class RawImage : Graphic
	{
		public Texture texture { get; set; }
	}

	public class Text : Graphic
	{
		string m_Text = "";
		public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
	}

	/// <summary>
	/// Holds only the normal and highlighted colours; Unity's ColorBlock also has pressed, selected
	/// and disabled colours, a colour multiplier and a fade duration.
	/// </summary>
	public struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color highlightedColor { get; set; }

		public static ColorBlock defaultColorBlock => new ColorBlock
		{
			normalColor = new Color32(255, 255, 255, 255),
			highlightedColor = new Color32(245, 245, 245, 255),
		};
	}

	public class Selectable : UIBehaviour
	{
		public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;

		bool m_Interactable = true;
		public bool interactable
		{
			get => m_Interactable;
			set
			{
				if (m_Interactable == value) return;
				m_Interactable = value;
				// Like Unity: a control made non-interactable loses the selection.
				EventSystem es = EventSystem.current;
				if (!value && es != null && es.currentSelectedGameObject == gameObject)
					es.SetSelectedGameObject(null);
			}
		}

		/// <summary>
		/// Only this control's own flag counts here; in Unity, IsInteractable also returns false
		/// when a parent CanvasGroup blocks interaction.
		/// </summary>
		public virtual bool IsInteractable() => m_Interactable;

		public virtual void Select()
		{
			EventSystem es = EventSystem.current;
			if (es == null || es.alreadySelecting) return;
			es.SetSelectedGameObject(gameObject);
		}
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Toggle : Selectable { }

	public class InputField : Selectable
	{
		string m_Text = "";
		public string text { get => m_Text; set => m_Text = value ?? ""; }
	}

	/// <summary>What UI's and TextMesh Pro's dropdowns share: options, a clamped value and its event.</summary>
	public abstract class DropdownBase<TOption> : Selectable where TOption : DropdownBase<TOption>.Option, new()
	{
		public abstract class Option
		{
			public string text { get; set; }
		}

		public class DropdownEvent : UnityEvent<int> { }

		public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

		List<TOption> m_Options = new List<TOption>();
		public List<TOption> options { get => m_Options; set => m_Options = value; }

		// Like Unity: setting an unchanged value, or any value with no options, does nothing;
		// otherwise it is clamped to the options and onValueChanged is invoked.
		int m_Value;
		public int value
		{
			get => m_Value;
			set
			{
				if (value == m_Value || options.Count == 0) return;
				m_Value = System.Math.Clamp(value, 0, options.Count - 1);
				onValueChanged.Invoke(m_Value);
			}
		}

		public void ClearOptions() { options.Clear(); m_Value = 0; }
		public void AddOptions(List<TOption> list) => options.AddRange(list);
		public void AddOptions(List<string> list) { foreach (string s in list) options.Add(new TOption { text = s }); }
	}

	public class Dropdown : DropdownBase<Dropdown.OptionData>
	{
		public class OptionData : Option
		{
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
		}
	}

	public class ScrollRect : UIBehaviour
	{
		/// <summary>
		/// Stored values only: in Unity these are worked out from the content's bounds, and setting
		/// them moves the content, which does not happen here.
		/// </summary>
		public float horizontalNormalizedPosition { get; set; }
		public float verticalNormalizedPosition { get; set; }
	}

	public class CanvasScaler : UIBehaviour
	{
		public float matchWidthOrHeight { get; set; }
	}

	public class GraphicRaycaster : BaseRaycaster { }

	public abstract class LayoutGroup : UIBehaviour { }

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

		public Constraint constraint { get; set; } = Constraint.Flexible;
		int m_ConstraintCount = 2;
		public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = System.Math.Max(1, value); }
	}
}
