// Stand-in for TMPro (TextMesh Pro): TMP_Text / TextMeshProUGUI, TMP_InputField, TMP_Dropdown.
// They hold their state; nothing is drawn.
using System.Collections.Generic;
using System.Text;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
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

	public class TMP_Dropdown : Selectable
	{
		public class OptionData
		{
			public string text { get; set; }
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
		}

		public class DropdownEvent : UnityEvent<int> { }

		public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

		List<OptionData> m_Options = new List<OptionData>();
		public List<OptionData> options { get => m_Options; set => m_Options = value; }

		// As Dropdown: unchanged or option-less sets do nothing; otherwise clamp and notify.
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
		public void AddOptions(List<OptionData> list) => options.AddRange(list);
		public void AddOptions(List<string> list) { foreach (string s in list) options.Add(new OptionData(s)); }
	}
}
