/*
 * Bool marker whose Reset restores the constructor value, raising ValueChanged only if that
 * changes the value.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

namespace ZALVITIX.Core
{
	public class KeyMarker : BaseMarker<bool>, IResettable
	{
		private bool _initialValue;

		public KeyMarker(string id, string title, bool value) : base(id, title)
		{
			if (id == null)
			{
				throw new ArgumentNullException(nameof(id));
			}

			_value = value;
			_initialValue = value;
		}

		public void Reset()
		{
			Value = _initialValue;
		}
	}
}
