/*
 * A linked list with a cursor that wraps from the last node back to the first. New items can only
 * be inserted directly after the cursor.
 */
using System.Collections.Generic;

namespace ZALVITIX.Core.Utils
{
	/// <summary>
	/// A *special purpose* circular linked list that can only have new items added after the current item
	/// </summary>
	public class CircularLinkedList<T>
    {
        public LinkedList<T> List { get => _list; }
        public LinkedListNode<T> Current { get => _current; }
        /// <summary>
        /// Wraps around: with items a, b, c and the cursor on c, Next is a. This needs a current
        /// node, so an empty list cannot be advanced.
        /// </summary>
        public LinkedListNode<T> Next { get => _current.Next ?? _current.List.First; }

        private readonly LinkedList<T> _list;
        private LinkedListNode<T> _current;

        public CircularLinkedList()
        {
            _list = new LinkedList<T>();
            _current = _list.First;
        }

        public CircularLinkedList(T firstItem)
        {
            _list = new LinkedList<T>();
            _list.AddFirst(firstItem);
            _current = _list.First;
        }

        public CircularLinkedList(LinkedList<T> list)
        {
            this._list = list;
            _current = _list.First;
        }

        public void MoveNext()
        {
            this._current = Next;
        }

        public void AddAfterCurrent(T value)
        {
            // Inserts after the cursor without moving it, so the new item becomes Next.
            _list.AddAfter(_current, value);
        }
    }
}
