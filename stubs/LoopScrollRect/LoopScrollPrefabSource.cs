// Stand-in for LoopScrollRect (outside code): the source of a looping list's cells. Cells are made
// from the Resources prefab prefabName; a returned cell is hidden and kept for the next request.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    [Serializable]
    public class LoopScrollPrefabSource
    {
        public string prefabName;

        [NonSerialized] private readonly Stack<Transform> _pool = new Stack<Transform>();

        public virtual GameObject GetObject(int index)
        {
            while (_pool.Count > 0)
            {
                var cell = _pool.Pop();
                if (cell == null) continue;
                cell.gameObject.SetActive(true);
                return cell.gameObject;
            }
            return Object.Instantiate(Resources.Load<GameObject>(prefabName));
        }

        public virtual void ReturnObject(Transform go)
        {
            go.gameObject.SetActive(false);
            go.SetParent(null, false);
            _pool.Push(go);
        }
    }
}
