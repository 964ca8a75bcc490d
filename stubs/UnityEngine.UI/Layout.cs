// Stand-in for Unity UI (outside code): layout components. Preferred sizes are worked out from the
// texts, sprites and layout groups below a rect; a ContentSizeFitter sizes its rect to them (each
// LateUpdate, or at once through LayoutRebuilder). Children are not positioned.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        float preferredWidth { get; }
        float preferredHeight { get; }
    }

    public class LayoutElement : UIBehaviour
    {
        /// <summary>Overrides the preferred width when 0 or more.</summary>
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
    }

    public abstract class LayoutGroup : UIBehaviour, ILayoutElement
    {
        [SerializeField] private RectOffset m_Padding = new RectOffset();

        public RectOffset padding
        {
            get { return m_Padding; }
            set { m_Padding = value; }
        }

        public TextAnchor childAlignment { get; set; }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>
        /// Unlike Unity, a LayoutElement with ignoreLayout does not drop a child here; this stub's
        /// LayoutElement has no such flag.
        /// </summary>
        protected List<RectTransform> LayoutChildren()
        {
            var list = new List<RectTransform>();
            foreach (Transform child in transform)
            {
                var rt = child as RectTransform;
                if (rt != null && child.gameObject.activeInHierarchy) list.Add(rt);
            }
            return list;
        }

        protected abstract float PreferredSize(int axis);

        public float preferredWidth { get { return PreferredSize(0); } }

        public float preferredHeight { get { return PreferredSize(1); } }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childControlWidth { get; set; } = true;

        /// <summary>
        /// childControlWidth is ignored, so each child counts with its preferred size. Unity
        /// instead uses the child's own rect size when the group does not control that size.
        /// </summary>
        protected float Stack(int axis, bool along)
        {
            var children = LayoutChildren();
            float size = 0f;
            foreach (var c in children)
            {
                float s = LayoutUtility.GetPreferredSize(c, axis);
                size = along ? size + s : Mathf.Max(size, s);
            }
            if (along && children.Count > 1) size += spacing * (children.Count - 1);
            return size + (axis == 0 ? padding.horizontal : padding.vertical);
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override float PreferredSize(int axis)
        {
            return Stack(axis, axis == 0);
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override float PreferredSize(int axis)
        {
            return Stack(axis, axis == 1);
        }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;

        /// <summary>A flexible grid is taken as one row.</summary>
        protected override float PreferredSize(int axis)
        {
            // Unity instead sizes a flexible grid's preferred width for about the square root of
            // the child count in columns.
            int n = LayoutChildren().Count;
            int columns = constraint == Constraint.FixedColumnCount ? constraintCount
                : constraint == Constraint.FixedRowCount ? Mathf.CeilToInt(n / (float)constraintCount) : n;
            columns = Mathf.Max(1, Mathf.Min(columns, n));
            int cells = axis == 0 ? columns : Mathf.CeilToInt(n / (float)columns);
            float cell = axis == 0 ? cellSize.x : cellSize.y;
            float gap = axis == 0 ? spacing.x : spacing.y;
            float size = n == 0 ? 0f : cells * cell + (cells - 1) * gap;
            return size + (axis == 0 ? padding.horizontal : padding.vertical);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }

        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }

        internal void Fit()
        {
            var rt = transform as RectTransform;
            // MinSize is treated as Unconstrained here, unlike Unity, which sizes the rect to its
            // minimum size.
            if (horizontalFit == FitMode.PreferredSize)
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, LayoutUtility.GetPreferredSize(rt, 0));
            if (verticalFit == FitMode.PreferredSize)
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, LayoutUtility.GetPreferredSize(rt, 1));
        }

        protected virtual void OnEnable()
        {
            Fit();
        }

        protected virtual void LateUpdate()
        {
            Fit();
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None = 0, WidthControlsHeight = 1, HeightControlsWidth = 2, FitInParent = 3, EnvelopeParent = 4 }

        public AspectMode aspectMode { get; set; }
        public float aspectRatio { get; set; } = 1f;
    }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

        public ScreenMatchMode screenMatchMode { get; set; }
        public float matchWidthOrHeight { get; set; }
    }

    public static class LayoutUtility
    {
        /// <summary>The preferred size of a rect on an axis (0 horizontal, 1 vertical): the largest
        /// of its layout elements, unless an enabled LayoutElement sets one.</summary>
        public static float GetPreferredSize(RectTransform rect, int axis)
        {
            float size = 0f;
            // Unity takes the larger of the minimum and preferred sizes and picks among elements
            // by layout priority. This stub reads preferred sizes only, and the first
            // LayoutElement with a set value wins.
            foreach (var c in rect.GetComponents<Component>())
            {
                if (c is Behaviour b && !b.enabled) continue;
                if (c is LayoutElement le)
                {
                    float own = axis == 0 ? le.preferredWidth : le.preferredHeight;
                    if (own >= 0f) return own;
                }
                else if (c is ILayoutElement e)
                {
                    size = Mathf.Max(size, axis == 0 ? e.preferredWidth : e.preferredHeight);
                }
            }
            return size;
        }
    }

    public static class LayoutRebuilder
    {
        /// <summary>Fits the content size fitters below the rect, innermost first.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            var fitters = layoutRoot.GetComponentsInChildren<ContentSizeFitter>();
            for (int i = fitters.Length - 1; i >= 0; i--)
                if (fitters[i].enabled) fitters[i].Fit();
        }
    }
}

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }

        public int horizontal { get { return left + right; } }

        public int vertical { get { return top + bottom; } }
    }
}
