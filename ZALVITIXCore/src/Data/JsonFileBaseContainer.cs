using System.Collections;
using System.Collections.Generic;
using System.IO;
using ZALVITIX.Core.IO;

namespace ZALVITIX.Core.Data
{
	/// <summary>
	/// Data container that stores and creates contents from a JSON array file and holds them in memory, and writes back to the JSON array file if anything changes.
	/// Expected file format is a JSON array of JSON objects.
	/// </summary>
	public class JsonFileBaseContainer<T> : IBaseContainer<T>
		where T : class, IIDIdentified<string>
	{
		private readonly IBaseContainer<T> _wrappedContainer;

		public JsonFileBaseContainer(string jsonFilePath, IJsonDeserializer<T> deserializer, IJsonSerializer serializer)
		{
			// A missing file starts empty; the file is only created on the first change.
			string jsonString = "[]";
			if (File.Exists(jsonFilePath))
				jsonString = File.ReadAllText(jsonFilePath);
			
			var jsonContent = new JsonBaseContainer<T>(jsonString, deserializer, serializer);
			// Every Add, AddRange or Clear rewrites the whole file synchronously.
			jsonContent.JsonUpdated += newJsonString => File.WriteAllText(jsonFilePath, newJsonString);
			_wrappedContainer = jsonContent;
		}

		public void Add(T item)
		{
			_wrappedContainer.Add(item);
		}

		public void AddRange(IEnumerable<T> items)
		{
			_wrappedContainer.AddRange(items);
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
		}

		public IEnumerator<T> GetEnumerator()
		{
			return _wrappedContainer.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _wrappedContainer.GetEnumerator();
		}
	}
}
