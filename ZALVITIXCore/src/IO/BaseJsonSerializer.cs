using System;

using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO
{
	/// <summary>
	/// Abstract base class for all JSON serializers
	/// </summary>
	public abstract class BaseJsonSerializer<T> : IJsonSerializer where T : class
	{
		/// <summary>
		/// Writes this instance to a JSON representation.
		/// </summary>
		/// <param name="instance">The instance which is being serialized</param>
		/// <param name="json">The JSON representation to write to</param>
		/// <param name="jsonWriter">The writer used to write the instance to JSON</param>
		protected abstract void WriteJson(T instance, JObject json, IJsonWriter jsonWriter = null);

		/// <summary>
		/// Gets the JSON type of the instance which is being serialized.
		/// </summary>
		/// <returns>The JSON type</returns>
		protected abstract string GetJsonType();

		/// <summary>
		/// Every serializer output begins with a "type" key taken from GetJsonType, and subclasses
		/// add their own fields after it.
		/// </summary>
		public JToken ToJson(object instance, IJsonWriter jsonWriter = null)
		{
			// A null instance also fails this check and raises ArgumentException.
			if (!(instance is T))
			{
				throw new ArgumentException(GetType() + " can only serialize instances of " + typeof(T));
			}

			var serializableInstance = instance as T;

			var json = new JObject() {
				{ "type", GetJsonType () }
			};

			WriteJson(serializableInstance, json, jsonWriter);

			return json;
		}
	}
}
