using System;
using System.Collections.Generic;

namespace ZALVITIX.Core.Utils
{
    /// <summary>
    /// Reuses released objects instead of creating new ones. At most maxPooledObjects released
    /// objects are kept; any released beyond that are destroyed.
    /// </summary>
    public class ObjectPool<T>
    {
        private readonly int _maxPooledObjects;
        private readonly Func<T> _create;
        private readonly Action<T> _destroy;
        private readonly Stack<T> _pooledObjects = new Stack<T>();

        public ObjectPool(int maxPooledObjects, Func<T> create, Action<T> destroy)
        {
            _maxPooledObjects = maxPooledObjects;
            _create = create;
            _destroy = destroy;
        }

        /// <summary>
        /// The last released object, or a new one when none is pooled.
        /// </summary>
        public T GetPooledObject()
        {
            return _pooledObjects.Count > 0 ? _pooledObjects.Pop() : _create();
        }

        public void ReleaseObjectToPool(T pooledObject)
        {
            if (_pooledObjects.Count < _maxPooledObjects)
            {
                _pooledObjects.Push(pooledObject);
            }
            else
            {
                _destroy(pooledObject);
            }
        }
    }
}
