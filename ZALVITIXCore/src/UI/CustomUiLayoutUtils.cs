/*
 * Keeps one canvas offset for the whole program, given as top, right, bottom and left distances,
 * in a public static field.
 */
namespace ZALVITIX.Core.UI
{
    [System.Serializable]
    public struct RectTransformOffset
    {
        public float Top;
        public float Right;

        public float Bottom;
        public float Left;

        public RectTransformOffset(float top, float right, float bottom, float left)
        {
            Top = top;
            Right = right;
            Bottom = bottom;
            Left = left;
        }
    }

    public static class CustomUiLayoutUtils
    {
        /// <summary>
        /// Starts at zero on every side; SetCanvasOffset and direct writes to the field both
        /// replace the whole struct.
        /// </summary>
        public static RectTransformOffset CanvasOffset = new RectTransformOffset(0, 0, 0, 0);

        public static void SetCanvasOffset(RectTransformOffset canvasOffset)
        {
            CanvasOffset = canvasOffset;
        }
    }
}
