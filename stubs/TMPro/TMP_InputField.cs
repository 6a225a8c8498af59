// Stand-in for TextMesh Pro (TMPro): TMP_InputField. Nothing is typed into it here; setting text
// invokes onValueChanged when it changes, except through SetTextWithoutNotify.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        protected string m_Text = string.Empty;
        [SerializeField]
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public string text
        {
            get { return m_Text; }
            set { SetText(value, true); }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public void SetTextWithoutNotify(string input)
        {
            SetText(input, false);
        }

        private void SetText(string source, bool sendCallback)
        {
            if (m_Text == source)
            {
                return;
            }
            if (source == null)
            {
                source = "";
            }
            source = source.Replace("\0", string.Empty);
            // TextMesh Pro would also refresh the field's shown label here, but this stub only
            // stores the string.
            m_Text = source;
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(m_Text);
            }
        }
    }
}
