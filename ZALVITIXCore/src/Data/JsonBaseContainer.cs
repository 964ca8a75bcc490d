/*
 * Keeps items in an in-memory BaseContainer loaded from a JSON array string, and after each change
 * re-serializes the whole container and raises JsonUpdated with the new array text. Reads go
 * straight to the wrapped container; only Add, AddRange and Clear produce JSON.
 * JsonFileBaseContainer subscribes to JsonUpdated to write that text back to its file.
 */
using ZALVITIX.Core.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using System;
using ZALVITIX.Core.IO;

namespace ZALVITIX.Core.Data
{
	/// <summary>
	/// Data container that stores and creates content objects from a JSON array string and holds them in memory, and writes back to the string if anything changes.
	/// </summary>
	public class JsonBaseContainer<T> : IBaseContainer<T>
		where T : class, IIDIdentified<string>
	{
		/// <summary>
		/// Starts with an empty delegate so it can be raised without a null check.
		/// </summary>
		public event Action<string> JsonUpdated = delegate {};

		private readonly IBaseContainer<T> _wrappedContainer;
		private readonly IJsonDeserializer<T> _deserializer;
		private readonly IJsonSerializer _serializer;

		public JsonBaseContainer(string jsonString, IJsonDeserializer<T> deserializer, IJsonSerializer serializer)
		{
			_deserializer = deserializer;
			_serializer = serializer;
			_wrappedContainer = new BaseContainer<T>();

			// Loading adds to the wrapped container directly, so construction never raises
			// JsonUpdated.
			PopulateFromJson(jsonString);
		}

		public void Add(T item)
		{
			_wrappedContainer.Add(item);
			UpdateJson();
		}

		public void AddRange(IEnumerable<T> items)
		{
			_wrappedContainer.AddRange(items);
			UpdateJson();
		}

		public bool Contains(string id)
		{
			return _wrappedContainer.Contains(id);
		}

		public T Get(string id)
		{
			return _wrappedContainer.Get(id);
		}

		U IBaseContainer<T>.Get<U>(string id)
		{
			return _wrappedContainer.Get<U>(id);
		}

		public IEnumerable<T> GetAll()
		{
			return _wrappedContainer.GetAll();
		}

		public IEnumerable<T> GetByIDs(IEnumerable<string> ids)
		{
			return _wrappedContainer.GetByIDs(ids);
		}

		IEnumerable<U> IBaseContainer<T>.GetAllOfType<U>()
		{
			return _wrappedContainer.GetAllOfType<U>();
		}

		public void Clear()
		{
			_wrappedContainer.Clear();
			UpdateJson();
		}

		public IEnumerator<T> GetEnumerator()
		{
			return _wrappedContainer.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _wrappedContainer.GetEnumerator();
		}

		private void PopulateFromJson(string jsonString)
		{
			_wrappedContainer.Clear();
			// A null or empty string leaves the container empty instead of failing to parse.
			if (string.IsNullOrEmpty(jsonString))
				return;

			var json = JArray.Parse(jsonString);
			if (json == null)
				return;

			foreach (var itemJson in json)
			{
				_wrappedContainer.Add(_deserializer.FromJson(itemJson));
			}
		}

		private void UpdateJson()
		{
			// Every change rebuilds the full array, so the cost of one Add grows with the number
			// of items held.
			var jsonArray = new JArray();
			foreach (T item in _wrappedContainer.GetAll())
			{
				jsonArray.Add(_serializer.ToJson(item));
			}
			JsonUpdated(jsonArray.ToString());
		}
	}
}
