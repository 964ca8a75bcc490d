// Stand-in for TextMesh Pro (outside code): TMP_InputField. A tap focuses it (onSelect); the host
// types by setting text (cut to characterLimit, onValueChanged); Return submits (onSubmit) and
// ends the edit (onEndEdit), as does DeactivateInputField.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, IPointerClickHandler
    {
        public enum ContentType { Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4, Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9 }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SelectionEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string m_Text = "";

        public TMP_Text textComponent { get; set; }
        public int characterLimit { get; set; }
        public ContentType contentType { get; set; }
        public TouchScreenKeyboardType keyboardType { get; set; }
        public bool shouldHideMobileInput { get; set; }
        public bool isFocused { get; private set; }

        public SelectionEvent onSelect { get; set; } = new SelectionEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (textComponent != null) textComponent.text = v;
                if (v == m_Text) return;
                m_Text = v;
                onValueChanged.Invoke(v);
            }
        }

        public void ActivateInputField()
        {
            // Focus and onSelect happen at once here; TextMesh Pro only flags the activation and
            // focuses on the next LateUpdate.
            if (isFocused || !IsActive() || !IsInteractable()) return;
            isFocused = true;
            onSelect.Invoke(m_Text);
        }

        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            onEndEdit.Invoke(m_Text);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            ActivateInputField();
        }

        protected virtual void LateUpdate()
        {
            // Submit is polled here as a Return key-up; TextMesh Pro reads the key from its event
            // queue while focused.
            if (!isFocused || !Input.GetKeyUp(KeyCode.Return)) return;
            onSubmit.Invoke(m_Text);
            DeactivateInputField();
        }

        protected virtual void OnDisable()
        {
            DeactivateInputField();
        }
    }
}
