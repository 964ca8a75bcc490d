// Stand-in for the loop-scroll package's LoopScrollPrefabSource (outside code): cells made from a
// Resources prefab and kept in a pool when the scroll view returns them.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    [System.Serializable]
    public class LoopScrollPrefabSource
    {
        public string prefabName;

        private readonly Stack<GameObject> _pool = new Stack<GameObject>();

        public virtual GameObject GetObject()
        {
            while (_pool.Count > 0)
            {
                var pooled = _pool.Pop();
                if (pooled == null) continue;
                pooled.SetActive(true);
                return pooled;
            }
            return Object.Instantiate(Resources.Load<GameObject>(prefabName));
        }

        public virtual void ReturnObject(Transform trans)
        {
            trans.gameObject.SetActive(false);
            trans.SetParent(null, false);
            _pool.Push(trans.gameObject);
        }
    }
}
