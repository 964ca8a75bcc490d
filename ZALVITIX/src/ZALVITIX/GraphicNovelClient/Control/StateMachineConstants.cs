/*
 * Holds the names of the state machine states. Each value is the nested class name plus the
 * constant name; for example, InGame is States.InGame.
 */
namespace ZALVITIX.GraphicNovelClient.Control
{
	public static class StateMachineConstants
	{
        public static class States
        {
            public const string InGame = "States.InGame";
            public const string BookStore = "States.BookStore";
            public const string Loading = "States.Loading";
            public const string FirstTime = "States.FirstTime";
            public const string DebugKillApp = "States.DebugKillApp";
        }
    }
}
