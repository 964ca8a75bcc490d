using UnityEngine;
using UnityEngine.UI;

namespace ALDELIX
{
    /// <summary>
    /// A scroll view whose items sit in one column, itemHeight plus spacing apart, from the top of
    /// the content down.
    /// </summary>
    public class ScrollRectEx : ScrollRect
    {
        public float itemHeight = 100;
        public float spacing = 0;

        public Vector3 GetPosition(int index)
        {
            return new Vector3(0, -index * (itemHeight + spacing), 0);
        }
    }
}
