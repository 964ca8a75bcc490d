/*
 * Tells taps from drags on a UI element and passes only taps on to the tap-to-continue UI.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class UIEventListener : MonoBehaviour,IPointerClickHandler
    {

        [SerializeField]
        private TapToContinueUI _tapUI;

        public void OnPointerClick(PointerEventData eventData)
        {
            Vector2 d =   eventData.position - eventData.pressPosition;
            float f = d.magnitude;
            // More than 10 pixels between press and release counts as a scroll. For example, a
            // press at (100,100) released at (106,108) is exactly 10 pixels, so it still counts as
            // a tap.
            if (f > 10)
            {
                Debug.Log("OnScroll, distance:" + f + ", delta:" + d.ToString());
            }
            else
            {
                _tapUI.OnPointerClick(eventData);
            }
        }
    }
}
