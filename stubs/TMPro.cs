// Stand-in for TMPro (TextMesh Pro): TMP_Text / TextMeshProUGUI, TMP_InputField, TMP_Dropdown.
// They hold their state; nothing is drawn.
using System.Collections.Generic;
using System.Text;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : Graphic
	{
		protected string m_text = "";
		public virtual string text { get => m_text; set => m_text = value; }

		public void SetText(string sourceText) => text = sourceText;
		public void SetText(StringBuilder sourceText) => text = sourceText.ToString();
	}

	public class TextMeshProUGUI : TMP_Text { }

	public class TMP_InputField : Selectable
	{
		string m_Text = "";
		public string text { get => m_Text; set => m_Text = value ?? ""; }

		// Unity defers this to the field's next update; here the field is selected at once.
		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable()) return;
			Select();
		}
	}

	public class TMP_Dropdown : DropdownBase<TMP_Dropdown.OptionData>
	{
		public class OptionData : Option
		{
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
		}
	}
}
