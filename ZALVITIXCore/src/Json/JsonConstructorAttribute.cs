/*
 * Declares a data-free marker, usable once per constructor or property.
 */
namespace ZALVITIX.Core.Json {
	[System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Property, AllowMultiple = false)]
	public sealed class JsonConstructorAttribute : System.Attribute {}
}
