/*
 * Base for items placed by a ScrollRectEx. Setting Index stores it and moves the item to the
 * position the scroller gives for that index, so Scroller must be set first. The test subclass
 * also writes the index into a child named Text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ALDELIX
{
    public class ScrollRectItem : MonoBehaviour
    {
        public ScrollRectEx _scroller;
        public int _index;

        public virtual int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                this.transform.localPosition = _scroller.GetPosition(_index);
            }
        }

        public virtual void Init()
        {

        }

        public virtual void CreateItem()
        {

        }

        public ScrollRectEx Scroller { set { _scroller = value; } }
    }

    public class ScrollRectItemTest : ScrollRectItem
    {
        public override int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                this.transform.localPosition = _scroller.GetPosition(_index);
                transform.Find("Text").GetComponent<Text>().text = _index.ToString();
            }
        }
    }
}
