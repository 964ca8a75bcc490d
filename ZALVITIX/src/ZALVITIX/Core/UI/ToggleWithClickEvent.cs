/*
 * Wraps a Toggle so callers can subscribe to a plain Clicked event, raised whenever the
 * pointer-click handler attached to the toggle's GameObject reports a click.
 */
using System;

using UnityEngine;
using UnityEngine.UI;


namespace ZALVITIX.Core.UI
{
    // convenience class that references the Toggle component, adapt pointerClick & adds an event
    public class ToggleWithClickEvent
    {
        readonly Toggle _toggleButton;
        readonly OnPointerClickEvent _onClickHander;

        public ToggleWithClickEvent(Toggle button)
        {
            _toggleButton = button;
            _onClickHander = UiUtils.AddOnPointerClickEventToObject(_toggleButton.gameObject);

            // When no handler is returned, nothing ever raises Clicked.
            if(_onClickHander != null)
            {
                _onClickHander.Clicked += OnClicked;
            }
        }

        public Toggle button
        {
            get { return _toggleButton; }
        }

        public event Action Clicked;

        void OnClicked()
        {
            if (Clicked != null) Clicked();
        }
    }
}
