// Stand-in for TextMesh Pro (TMPro): TMP_Dropdown. The options and the chosen value are real: value is
// kept within the options, a change invokes onValueChanged, and the caption shows the chosen option. A
// click on an active and interactable dropdown opens its list: the template, shown, with one item under
// its content for each option, named by the option's text; a click on an item chooses that option and
// closes the list, and Hide (what the engine's blocker does on a click outside the list) closes it
// unchanged. The template rests inactive, and the list closes when the dropdown is disabled.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField]
            private string m_Text;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                m_Text = text;
            }

            public string text
            {
                get { return m_Text; }
                set { m_Text = value; }
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField]
        private RectTransform m_Template;
        [SerializeField]
        private TMP_Text m_CaptionText;
        [SerializeField]
        private int m_Value;
        [SerializeField]
        private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField]
        private DropdownEvent m_OnValueChanged = new DropdownEvent();
        private GameObject m_Dropdown;
        private readonly List<GameObject> m_Items = new List<GameObject>();

        public RectTransform template
        {
            get { return m_Template; }
            set { m_Template = value; }
        }

        public TMP_Text captionText
        {
            get { return m_CaptionText; }
            set { m_CaptionText = value; }
        }

        public List<OptionData> options
        {
            get { return m_Options; }
            set
            {
                m_Options = value;
                RefreshShownValue();
            }
        }

        public DropdownEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public bool IsExpanded
        {
            get { return m_Dropdown != null; }
        }

        public int value
        {
            get { return m_Value; }
            set { SetValue(value); }
        }

        private void SetValue(int input)
        {
            if (input == m_Value || options.Count == 0)
            {
                return;
            }
            m_Value = Mathf.Clamp(input, 0, options.Count - 1);
            RefreshShownValue();
            m_OnValueChanged.Invoke(m_Value);
        }

        public void RefreshShownValue()
        {
            string caption = "";
            if (options.Count > 0)
            {
                OptionData data = options[Mathf.Clamp(m_Value, 0, options.Count - 1)];
                if (data != null && data.text != null)
                {
                    caption = data.text;
                }
            }
            if (m_CaptionText != null)
            {
                m_CaptionText.text = caption;
            }
        }

        protected override void Awake()
        {
            if (m_Template != null)
            {
                m_Template.gameObject.SetActive(false);
            }
        }

        protected override void OnDisable()
        {
            Hide();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            Show();
        }

        public void Show()
        {
            if (!IsActive() || !IsInteractable() || m_Dropdown != null || m_Template == null)
            {
                return;
            }
            m_Dropdown = m_Template.gameObject;
            Transform content = m_Template.Find("Viewport/Content") ?? m_Template;
            for (int i = 0; i < options.Count; i++)
            {
                int index = i;
                GameObject item = new GameObject(options[i].text ?? "", typeof(Button));
                item.transform.SetParent(content, false);
                item.GetComponent<Button>().onClick.AddListener(() => OnSelectItem(index));
                m_Items.Add(item);
            }
            m_Dropdown.SetActive(true);
        }

        private void OnSelectItem(int index)
        {
            value = index;
            Hide();
        }

        public void Hide()
        {
            if (m_Dropdown == null)
            {
                return;
            }
            foreach (GameObject item in m_Items)
            {
                DestroyImmediate(item);
            }
            m_Items.Clear();
            m_Dropdown.SetActive(false);
            m_Dropdown = null;
        }

        public void AddOptions(List<string> options)
        {
            for (int i = 0; i < options.Count; i++)
            {
                this.options.Add(new OptionData(options[i]));
            }
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }
    }
}
