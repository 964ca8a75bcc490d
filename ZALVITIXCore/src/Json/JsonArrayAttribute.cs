namespace ZALVITIX.Core.Json {
	/// <summary>
	/// Marks a class or interface for serialization as a JSON array.
	/// </summary>
	[System.AttributeUsage(
		System.AttributeTargets.Class |
		System.AttributeTargets.Interface,
		AllowMultiple = false)]
	public sealed class JsonArrayAttribute : JsonContainerAttribute {
		private bool _allowNullItems;

		// Summary:
		//     Gets or sets a value that indicates whether null items are allowed in the
		//     collection.
		//
		// Returns:
		//     true if null items are allowed in the collection; otherwise false.
		public bool AllowNullItems {
			get {
				return _allowNullItems;
			}
			set {
				_allowNullItems = value;
			}
		}

		public JsonArrayAttribute() { }
		/// <summary>
		/// AllowNullItems stays false unless passed here or set via the property.
		/// </summary>
		public JsonArrayAttribute(bool allowNullItems) {
			_allowNullItems = allowNullItems;
		}
		public JsonArrayAttribute(string id) : base(id) { }
	}
}
