/*
 * Dispatches serialization by runtime type. ToJson finds the serializer registered for the
 * instance's exact type and passes itself along, so nested items are serialized the same way.
 */
using System;
using System.Collections.Generic;

using ZALVITIX.Core.Json.Linq;

namespace ZALVITIX.Core.IO
{
	public class JsonWriter : IJsonWriter
	{
		public JsonWriter()
		{
			_serializerTypeMappings = new Dictionary<Type, IJsonSerializer>();
		}

		public JToken ToJson(object instance)
		{
			var instanceType = instance.GetType();

			var serializer = GetSerializer(instanceType);

			if (serializer == null)
			{
				throw new ArgumentException("You need to register a JSON serializer for type " + instanceType.Name + " before calling JsonWriter.ToJson()");
			}

			return serializer.ToJson(instance, this);
		}

		public void SetSerializer(IJsonSerializer serializer, Type type)
		{
			// Dictionary.Add throws on a duplicate key, so each type can be registered only once.
			_serializerTypeMappings.Add(type, serializer);
		}

		public IJsonSerializer GetSerializer(Type instanceType)
		{
			if (_serializerTypeMappings.TryGetValue(instanceType, out IJsonSerializer serializer))
			{
				return serializer;
			}

			return null;
		}

		private Dictionary<Type, IJsonSerializer> _serializerTypeMappings;
	}
}
