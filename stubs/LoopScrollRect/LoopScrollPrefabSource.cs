// Stand-in for the loop-scroll package's LoopScrollPrefabSource (outside code): the source of a
// looping list's cells; a returned cell is hidden and kept for reuse.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    [System.Serializable]
    public class LoopScrollPrefabSource
    {
        private readonly Stack<GameObject> _pool = new Stack<GameObject>();

        public virtual void ReturnObject(Transform trans)
        {
            trans.gameObject.SetActive(false);
            trans.SetParent(null, false);
            _pool.Push(trans.gameObject);
        }
    }
}
