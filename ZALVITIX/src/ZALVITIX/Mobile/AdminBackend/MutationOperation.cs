/*
 * Holds the string names for the increment, decrement and set mutation operations.
 */
namespace ZALVITIX.Mobile.AdminBackend
{
	public static class MutationOperation
	{
		public const string Increment = "increment";
		public const string Decrement = "decrement";
		public const string Set = "set";
	}
}
