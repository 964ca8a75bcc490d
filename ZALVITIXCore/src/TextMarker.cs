/*
 * String marker whose Reset restores the constructor value through the setter, raising
 * ValueChanged only if the value differs.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

namespace ZALVITIX.Core
{
	public class TextMarker : BaseMarker<string>, IResettable
	{
		private string _initialValue;

		public TextMarker(string id, string title, string value) : base(id, title)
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
