/*
 * Base marker holding an ID, a title and a typed value. It raises ValueChanged with the new value
 * when a set changes that value.
 */
using System;
using UnityEngine;

namespace ZALVITIX.Core
{
    public abstract class BaseMarker<T> : IMarker<T>
    {
	    public string ID { get; private set; }

	    public string Title { get; private set; }

		public event Action<T> ValueChanged;

	    protected T _value;

	    public virtual T Value
		{
		    get
		    {
				return _value;
			}

			set
			{
				var old = _value;
				_value = value;

				// object.Equals compares values, so assigning the current value raises no event,
				// and neither does assigning null over null.
				if (!object.Equals(_value, old))
				{
					OnValueChanged(_value);
				}
			}
		}

	    protected BaseMarker(string id, string title)
	    {
		    ID = id;
		    Title = title;
	    }

		protected void OnValueChanged(T value)
		{
			if (ValueChanged != null)
			{
				ValueChanged(value);
			}
		}
	}
}
