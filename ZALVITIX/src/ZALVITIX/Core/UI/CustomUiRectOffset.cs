/*
 * On Start, insets the serialized RectTransform from its anchors by the shared
 * CustomUiLayoutUtils.CanvasOffset.
 */
using UnityEngine;

namespace ZALVITIX.Core.UI
{
    public class CustomUiRectOffset : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _rectTransform;

        private void Start()
        {
            SetRectOffset(_rectTransform, CustomUiLayoutUtils.CanvasOffset);
        }

        private void SetRectOffset(RectTransform rectTransform, RectTransformOffset offset)
        {
            _rectTransform.offsetMin = new Vector2(offset.Left, offset.Bottom);
            // offsetMax is measured from the top-right anchor, so Right and Top are negated to
            // move those edges inward; e.g. Top 20 gives offsetMax.y = -20.
            _rectTransform.offsetMax = new Vector2(-offset.Right, -offset.Top);
        }
    }
}
