// Stands in for Unity's UnityEngine.UI controls: Selectable, Button, Toggle and its ToggleGroup, Slider, Dropdown, InputField. State and events only; a Slider runs from 0 to 1.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor { get; set; }
		public static ColorBlock defaultColorBlock
		{
			get
			{
				return new ColorBlock
				{
					normalColor = new Color32(255, 255, 255, 255)
				};
			}
		}
	}

	public class Selectable : MonoBehaviour
	{
		public enum Transition
		{
			None,
			ColorTint,
			SpriteSwap,
			Animation
		}

		[SerializeField]
		bool _interactable = true;

		[SerializeField]
		Transition _transition = Transition.ColorTint;

		[SerializeField]
		Graphic _targetGraphic;

		[SerializeField]
		ColorBlock _colors = ColorBlock.defaultColorBlock;

		public ColorBlock colors
		{
			get { return _colors; }
			set { _colors = value; }
		}

		public bool interactable
		{
			get { return _interactable; }
			set { _interactable = value; }
		}

		public Transition transition
		{
			get { return _transition; }
			set { _transition = value; }
		}

		public Graphic targetGraphic
		{
			get
			{
				if (_targetGraphic == null)
					_targetGraphic = GetComponent<Graphic>() ?? GetComponent<Image>();
				return _targetGraphic;
			}
			set { _targetGraphic = value; }
		}

		public Image image
		{
			get { return targetGraphic as Image; }
			set { _targetGraphic = value; }
		}

		protected virtual void Awake()
		{
		}
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		[SerializeField]
		ButtonClickedEvent _onClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return _onClick; }
			set { _onClick = value; }
		}
	}

	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		[SerializeField]
		bool _isOn;

		public ToggleEvent onValueChanged = new ToggleEvent();

		ToggleGroup _group;

		public bool isOn
		{
			get { return _isOn; }
			set
			{
				if (_isOn == value)
					return;
				_isOn = value;
				// Unlike Unity's Toggle, which keeps the last toggle of a group on unless the
				// group allows switching off, any toggle here can be turned off.
				if (value && _group != null)
					_group.NotifyToggleOn(this);
				onValueChanged.Invoke(value);
			}
		}

		public ToggleGroup group
		{
			get { return _group; }
			set { _group = value; }
		}
	}

	public class ToggleGroup : MonoBehaviour
	{
		internal void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle other in FindObjectsOfType<Toggle>())
				if (other != toggle && other.group == this)
					other.isOn = false;
		}
	}

	public class Slider : Selectable
	{
		[SerializeField]
		float _value;

		public float value
		{
			get { return _value; }
			set { _value = Mathf.Clamp01(value); }
		}
	}

	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			public string text { get; set; }

			public OptionData()
			{
			}

			public OptionData(string text)
			{
				this.text = text;
			}
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int>
		{
		}

		[SerializeField]
		Text _captionText;

		[SerializeField]
		int _value;

		[SerializeField]
		List<OptionData> _options = new List<OptionData>();

		[SerializeField]
		DropdownEvent _onValueChanged = new DropdownEvent();

		public Text captionText
		{
			get
			{
				// Unity returns only the assigned caption; this stub looks for a child named Label
				// when none is set.
				if (_captionText == null)
					_captionText = UnityStandIn.Parts.Child<Text>(this, "Label");
				return _captionText;
			}
			set { _captionText = value; RefreshShownValue(); }
		}

		public List<OptionData> options
		{
			get { return _options; }
			set { _options = value; RefreshShownValue(); }
		}

		public int value
		{
			get { return _value; }
			set
			{
				if (_options.Count == 0)
					return;
				int clamped = Mathf.Clamp(value, 0, _options.Count - 1);
				if (_value == clamped)
					return;
				_value = clamped;
				RefreshShownValue();
				_onValueChanged.Invoke(clamped);
			}
		}

		public DropdownEvent onValueChanged
		{
			get { return _onValueChanged; }
			set { _onValueChanged = value; }
		}

		public void RefreshShownValue()
		{
			captionText.text = _value >= 0 && _value < _options.Count ? _options[_value].text : "";
		}

		public void AddOptions(List<OptionData> options)
		{
			_options.AddRange(options);
			RefreshShownValue();
		}

		public void ClearOptions()
		{
			_options.Clear();
			_value = 0;
			RefreshShownValue();
		}
	}

	public class InputField : Selectable
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		[SerializeField]
		Text _textComponent;

		[SerializeField]
		string _text = "";

		[SerializeField]
		int _characterLimit;

		[SerializeField]
		SubmitEvent _onEndEdit = new SubmitEvent();

		[SerializeField]
		OnChangeEvent _onValueChanged = new OnChangeEvent();

		public Text textComponent
		{
			get
			{
				// Likewise falls back to a child named Text, where Unity returns only the assigned
				// field.
				if (_textComponent == null)
					_textComponent = UnityStandIn.Parts.Child<Text>(this, "Text");
				return _textComponent;
			}
			set { _textComponent = value; ForceLabelUpdate(); }
		}

		public virtual string text
		{
			get { return _text; }
			set
			{
				string text = value ?? "";
				if (_characterLimit > 0 && text.Length > _characterLimit)
					text = text.Substring(0, _characterLimit);
				if (_text == text)
					return;
				_text = text;
				ForceLabelUpdate();
				_onValueChanged.Invoke(text);
			}
		}

		public int characterLimit
		{
			get { return _characterLimit; }
			set
			{
				_characterLimit = Math.Max(0, value);
				text = _text;
			}
		}

		public SubmitEvent onEndEdit
		{
			get { return _onEndEdit; }
			set { _onEndEdit = value; }
		}

		public OnChangeEvent onValueChanged
		{
			get { return _onValueChanged; }
			set { _onValueChanged = value; }
		}

		public void ForceLabelUpdate()
		{
			textComponent.text = _text;
		}

		/// <summary>
		/// Empty here; in Unity this focuses the field for editing.
		/// </summary>
		public void ActivateInputField()
		{
		}
	}
}
