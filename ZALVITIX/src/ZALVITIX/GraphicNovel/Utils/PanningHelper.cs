/*
 * Clamps a horizontal pan offset for a location of given width centered on zero. The viewport may
 * not come closer to either edge than a margin of zoneSize times the safe-frame percentage. Only X
 * is limited, and Y and Z pass through unchanged.
 */
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Utils
{
    public class PanningHelper : IGraphicNovelLocationPanningHelper
    {
        ViewportHelper _viewportHelper;
        float _zoneSize;
        float _safeframePercent;

        public PanningHelper(ViewportHelper viewportHelper, float zoneSize, float safeframePercent)
        {
            this._viewportHelper = viewportHelper;
            this._zoneSize = zoneSize;
            this._safeframePercent = safeframePercent;
        }


        public ViewportHelper ViewportHelper
        {
            get { return _viewportHelper; }
        }


        public float SafeFramePercent
        {
            get { return _safeframePercent; }
        }


        public Vector3 GetSafePanOffset(Vector3 targetOffset, Vector2 locationSize)
        {
            Vector3 safePanOffset = targetOffset;
            // Only the x component of this difference is used, as the viewport width.
            Vector2 viewportRectSize = _viewportHelper.BottomRight - _viewportHelper.TopLeft;

            float minOffsetX = GetMinimumSafeOffsetX(locationSize.x, viewportRectSize);
            float maxOffsetX = GetMaximumSafeOffsetX(locationSize.x, viewportRectSize);

            // If the location is narrower than the viewport plus both margins, min exceeds max,
            // the second clamp wins, and maxOffsetX is returned.
            safePanOffset.x = (safePanOffset.x < minOffsetX) ? minOffsetX : safePanOffset.x;
            safePanOffset.x = (safePanOffset.x > maxOffsetX) ? maxOffsetX : safePanOffset.x;

            return safePanOffset;
        }


        /// <summary>
        /// Example: width 20, zoneSize 10, safe percent 10 and viewport width 8 give -10 + 1 + 4 =
        /// -5 here, and 10 - 1 - 4 = 5 from the maximum.
        /// </summary>
        float GetMinimumSafeOffsetX(float locationWidth, Vector2 viewportSize)
        {
            var unSafeWidthPercent = (_safeframePercent / 100f);
            var unSafeWidth = _zoneSize * unSafeWidthPercent;
            var safeWidth = unSafeWidth;
            var bottom = -0.5f * locationWidth;
            var viewportRelativeWidth = 0.5f * viewportSize.x;
            var result = bottom + safeWidth + viewportRelativeWidth;

            return result;
        }


        float GetMaximumSafeOffsetX(float locationWidth, Vector2 viewportSize)
        {
            var unSafeWidthPercent = (_safeframePercent / 100f);
            var unSafeWidth = _zoneSize * unSafeWidthPercent;
            var safeWidth = unSafeWidth;
            var bottom = 0.5f * locationWidth;
            var viewportRelativeWidth = 0.5f * viewportSize.x;
            var result = bottom - safeWidth - viewportRelativeWidth;
            return result;
        }
    }
}
