namespace ZALVITIX.Core.Json {
	// Summary:
	//     The base class for serializing objects as JSON arrays or JSON objects.
	[System.AttributeUsage(
		System.AttributeTargets.Class |
		System.AttributeTargets.Interface,
		AllowMultiple = false)]
	public abstract class JsonContainerAttribute : System.Attribute {
		/// <summary>
		/// Null means never set, which is distinguishable from an explicit false; internal so the
		/// assembly can check it.
		/// </summary>
		internal bool? _isReference;

		// Summary:
		//     Gets or sets the id. (Meta Data)
		//
		// Returns:
		//     The id.
		public string Id { get; set; }

		// Summary:
		//     Gets or sets the title.
		//
		// Returns:
		//     The title.
		public string Title { get; set; }

		// Summary:
		//     Gets or sets the description.
		//
		// Returns:
		//     The description.
		public string Description { get; set; }

		// Summary:
		//     Gets or sets a value that indicates whether to preserve object references.
		//
		// Returns:
		//     true if to keep object reference; otherwise false.
		public bool IsReference
		{
			// Reports false when never set.
			get { return _isReference ?? false; }
			set { _isReference = value; }
		}

		protected JsonContainerAttribute() {}

		/// <summary>
		/// Only Id is set; Title and Description stay null.
		/// </summary>
		protected JsonContainerAttribute(string id) {
			Id = id;
		}
	}
}
