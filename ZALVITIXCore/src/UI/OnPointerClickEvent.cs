using UnityEngine;
using UnityEngine.EventSystems;

namespace ZALVITIX.Core.UI
{
    /// <summary>
    /// A Unity event carrying <see cref="PointerEventData"/> to interact with UnityEngine.UI.
    /// </summary>
    public class UnityPointerEvent : UnityEngine.Events.UnityEvent<PointerEventData> { }

    /// <summary>
    /// A mono behavior that can be attached to any gameobject to allow im scene pointer events to be fired.
    /// </summary>
    public class OnClickEvent : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// The <see cref="UnityPointerEvent"/> event that gets sent via the <see cref="IPointerClickHandler"/> interface.
        /// </summary>
        public UnityPointerEvent OnClick = new UnityPointerEvent();

        /// <summary>
        /// Called when the <see cref="IPointerClickHandler"/> event is fired.
        /// </summary>
        /// <param name="pointerEventData">The additional pointer data</param>
        public void OnPointerClick(PointerEventData pointerEventData)
        {
            // Passes Unity's pointer data through unchanged. OnClick is created in the field
            // initializer, so it is non-null unless replaced. Clicks arrive only with an
            // EventSystem and a raycaster that hits this object.
            OnClick.Invoke(pointerEventData);
        }
    }
}
