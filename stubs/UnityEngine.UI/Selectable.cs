// Stand-in for Unity UI (outside code): selectables (Button, Toggle, ToggleGroup, Slider). They hold
// their state and raise their events; a tap reaches them through IPointerClickHandler.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color disabledColor;
        public float colorMultiplier;
        public float fadeDuration;

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = Color.white,
                    highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
                    pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
                    disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
                    colorMultiplier = 1f,
                    fadeDuration = 0.1f
                };
            }
        }
    }

    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        /// <summary>
        /// Colors and sprite state are only held. Unlike Unity, no transition tints the target
        /// graphic or swaps its sprite.
        /// </summary>
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;

        public SpriteState spriteState { get; set; }

        public Graphic targetGraphic { get; set; }

        public Image image
        {
            get { return targetGraphic as Image; }
            set { targetGraphic = value; }
        }

        /// <summary>Interactable, and no enclosing CanvasGroup turns interaction off.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group == null || !group.enabled) continue;
                if (!group.interactable) return false;
                if (group.ignoreParentGroups) break;
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                // Unlike Unity, setting false on the only toggle that is on, in a group that
                // disallows switching off, still turns it off.
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (value && m_Group != null && IsActive()) m_Group.NotifyToggleOn(this);
                onValueChanged.Invoke(value);
            }
        }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null) m_Group.UnregisterToggle(this);
                m_Group = value;
                if (m_Group != null && IsActive()) m_Group.RegisterToggle(this);
                if (m_Group != null && m_IsOn && IsActive()) m_Group.NotifyToggleOn(this);
            }
        }

        protected virtual void OnEnable()
        {
            if (m_Group != null) m_Group.RegisterToggle(this);
        }

        protected virtual void OnDisable()
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            // In a group that must keep one toggle on, tapping the one that is on changes nothing.
            if (m_IsOn && m_Group != null && !m_Group.allowSwitchOff) return;
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        private readonly List<Toggle> _toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        internal void RegisterToggle(Toggle toggle)
        {
            if (!_toggles.Contains(toggle)) _toggles.Add(toggle);
        }

        internal void UnregisterToggle(Toggle toggle)
        {
            _toggles.Remove(toggle);
        }

        /// <summary>Turns off every other toggle of the group.</summary>
        public void NotifyToggleOn(Toggle toggle)
        {
            // Unity throws when the toggle is not part of the group. This stub just turns the
            // others off.
            foreach (var other in _toggles.ToArray())
                if (other != toggle) other.isOn = false;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_Value;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        /// <summary>Between 0 and 1.</summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                // Unity clamps to minValue..maxValue (0 to 1 by default). This stub has no such
                // range and always clamps to 0..1.
                float v = Mathf.Clamp01(value);
                if (m_Value == v) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
