using ZALVITIX.Core;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZALVITIX.Core
{
    /// <summary>
    /// Items are keyed by their ID, so there is at most one item per ID.
    /// </summary>
    public class BaseContainer<T> : IBaseContainer<T> where T : class, IIDIdentified<string>
    {
        private Dictionary<string, T> _items;

        public BaseContainer(IEnumerable<T> items)
        {
            _items = new Dictionary<string, T>();
            AddRange(items);
        }

        public BaseContainer()
        {
            _items = new Dictionary<string, T>();
        }

        public void Add(T item)
        {
            // The indexer overwrites, so a later item with an existing ID replaces the earlier
            // one. A null item or a null ID throws.
            _items[item.ID] = item;
        }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                Add(item);
            }
        }

        public void Clear()
        {
            _items.Clear();
        }

        /// <summary>
        /// Null or empty IDs return false instead of throwing.
        /// </summary>
        public bool Contains(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return false;
            }
            return _items.ContainsKey(id);
        }

        /// <summary>
        /// Logs and returns null on a miss.
        /// </summary>
        public T Get(string id)
        {
            T item = null;
            if (!_items.TryGetValue(id, out item))
            {
                Debug.LogError($"Could not find item with the id {id}!");
            }

            return item;
        }

        /// <summary>
        /// Returns null without logging, both on a miss and when the item is not a U.
        /// </summary>
        public U Get<U>(string id) where U : class, T
        {
            T item = null;
            _items.TryGetValue(id, out item);
            return item as U;
        }

        /// <summary>
        /// A live view of the values: later changes show through, and changing the container while
        /// enumerating throws.
        /// </summary>
        public IEnumerable<T> GetAll()
        {
            return _items.Values;
        }

        public IEnumerable<T> GetByIDs(IEnumerable<string> ids)
        {
            // The result follows the order of IDs. Unknown IDs are logged and skipped, so the
            // result can be shorter than IDs.
            var items = new List<T>(ids.Count());
            foreach (var id in ids)
            {
                T item = null;
                _items.TryGetValue(id, out item);
                if (item != null)
                {
                    items.Add(item);
                }
                else
                {
                    Debug.LogError($"Could not find {typeof(T)} with ID {id}!");
                }
            }
            return items;
        }

        public IEnumerable<U> GetAllOfType<U>() where U : class, IIDIdentified<string>
        {
            foreach (var i in _items.Values)
            {
                if (i is U)
                {
                    yield return i as U;
                }
            }
        }

        /// <summary>
        /// Returns an enumerator that allows to loop thru all items in this container.
        /// </summary>
        /// <returns>The IEnumerator interface</returns>
        public IEnumerator<T> GetEnumerator()
        {
            foreach (KeyValuePair<string, T> keyValue in _items)
            {
                yield return keyValue.Value;
            }
        }

        /// <summary>
        /// Returns an enumerator that allows to loop thru all items in this container.
        /// This is the old untyped version supporting older Unity versions and .net 2.0.
        /// </summary>
        /// <returns>The IEnumerator interface</returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
