using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Options;

namespace ZALVITIX.Core.IO
{
	/// <summary>
	/// A NullOptionJsonDeserializer instance can deserialize a JSON 
	/// representation of a NullOption into a NullOption instance.
	/// </summary>
	public class NullOptionJsonDeserializer : IJsonDeserializer<IOption>
	{
		/// <summary>
		/// Only "id" is read; a trigger, premium tier and any other fields in the JSON are ignored.
		/// </summary>
		public IOption FromJson(JToken json)
		{
			var id = json.Value<string>("id");

			return new NullOption(id);
		}
	}
}
