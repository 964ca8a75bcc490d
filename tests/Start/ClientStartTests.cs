using Host;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// The client started as the native app opens it: the host's own scenes and example.
    /// </summary>
    public class ClientStartTests : EngineTest
    {
        [Fact]
        public void ChapterStartsFromTheSplashAndReadsOnWithATap()
        {
            var session = new Session(DataFolder);
            ClientScenes.Start(session, Session.RepoPath("host/example/book.json"));

            Assert.Contains("messageLabel: Rain falls on the quiet street.", ScreenText.Lines());
            Assert.Empty(UnityEngine.Engine.CaughtExceptions);

            session.Command("tap");

            Assert.Contains("messageLabel: Tap the screen to read on.", ScreenText.Lines());
        }
    }
}
