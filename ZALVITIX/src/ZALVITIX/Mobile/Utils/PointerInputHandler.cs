/*
 * Turns Unity EventSystem pointer callbacks on this GameObject into C# events, and adds click and
 * double-click detection on top of the raw down, up and drag events. Begin-drag and drag set a
 * flag that suppresses the click on pointer up. Each pointer up and end drag clears that flag. A
 * double click is reported when a click comes within _doubleClickTime seconds of game time after
 * the previous click.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZALVITIX.Mobile.Utils
{
    public class PointerInputHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler,
        IDragHandler, IEndDragHandler, IInitializePotentialDragHandler
    {
        public event Action<Vector3> PointerDown;
        public event Action<Vector3> PointerUp;

        [SerializeField] private float _doubleClickTime = 0.25f;

        /// <summary>
        /// Starts at 0, so a first click within _doubleClickTime of game start also counts as a
        /// double click.
        /// </summary>
        private float _clickTime;
        public event Action<Vector3> Clicked;
        public event Action<Vector3> DoubleClicked;

        public event Action<PointerEventData> PotentialDragInitialized;
        public event Action<PointerEventData> DragStarted;
        public event Action<PointerEventData> DragFinished;
        public event Action<PointerEventData> Dragging;

        private bool _isDragging;

        public void OnPointerDown(PointerEventData eventData)
        {
            PointerDown?.Invoke(eventData.position);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            PointerUp?.Invoke(eventData.position);

            // PointerUp is raised first, then Clicked, and only for a press that did not drag.
            if (!_isDragging) OnClicked(eventData.position);

            // Cleared here as well so the next press starts as a possible click.
            _isDragging = false;
        }


        public void OnInitializePotentialDrag(PointerEventData eventData)
        {
            PotentialDragInitialized?.Invoke(eventData);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _isDragging = true;
            DragStarted?.Invoke(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            _isDragging = true;
            Dragging?.Invoke(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _isDragging = false;
            DragFinished?.Invoke(eventData);
        }

        private void OnClicked(Vector2 position)
        {
            // Clicked fires for every click, including the second click of a double.
            Clicked?.Invoke(position);

            var time = Time.time;
            // Example: clicks at 1.00 and 1.20 differ by 0.20, which is under 0.25, so
            // DoubleClicked fires. A third click at 1.40 fires it again, because the time stored
            // below is updated on every click.
            if (time - _clickTime < _doubleClickTime)
            {
                OnDoubleClicked(position);
            }

            _clickTime = time;
        }

        private void OnDoubleClicked(Vector2 position)
        {
            DoubleClicked?.Invoke(position);
        }
    }
}
