/*
 * Raises Tapped on each pointer click that reaches this object, and does nothing when no handler
 * is subscribed.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class TapToContinueUI : MonoBehaviour, IPointerClickHandler
    {
        public event Action Tapped;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (Tapped != null)
            {
                Tapped();
            }
        }
    }
}
