using System;
using System.IO;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The start. Does the host's part and nothing more: Unity's (scenes, frames, the user's taps and
    /// typing) and the native phone app's (it opens the client with a chapter or the chat-story game
    /// and answers the client's platform calls).
    ///   dotnet run --project host -- chapter [book.json] [--data folder] [--fresh]
    ///   dotnet run --project host -- aldelix [native-block.json] [--data folder] [--fresh]
    /// Commands, one a line: tap | click &lt;button name or text&gt; | type &lt;text&gt; |
    /// slide &lt;name&gt; &lt;value&gt; | wait &lt;seconds&gt; | open (the game again, from the native app) |
    /// console (a developer switches the chapter client's debug console on; "click Debug" opens it) |
    /// back | pause | resume | screen | quit
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0 || (args[0] != "chapter" && args[0] != "aldelix"))
            {
                Console.Error.WriteLine("usage: Host chapter [book.json] | aldelix [native-block.json] [--data folder] [--fresh]");
                return 2;
            }
            string input = null, data = Path.Combine(Path.GetTempPath(), "zalvitix-host");
            bool fresh = false;
            for (int i = 1; i < args.Length; i++)
            {
                if (args[i] == "--data") data = args[++i];
                else if (args[i] == "--fresh") fresh = true;
                else input = args[i];
            }
            if (fresh && Directory.Exists(data)) Directory.Delete(data, true);

            // The game's own console writes go to the log (standard error), as a player's do.
            Session.Out = Console.Out;
            Console.SetOut(Console.Error);
            var session = new Session(data);
            if (args[0] == "chapter") ClientScenes.Start(session, input ?? Session.RepoPath("host/example/book.json"));
            else AldelixScenes.Start(session, input ?? Session.RepoPath("host/example/aldelix/native-block.json"));
            foreach (var request in session.NewServerRequests()) Session.Out.WriteLine(request);
            Session.Out.WriteLine(ScreenText.Render());

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0) continue;
                Session.Out.WriteLine("> " + line);
                if (!session.Command(line)) break;
                foreach (var request in session.NewServerRequests()) Session.Out.WriteLine(request);
                Session.Out.WriteLine(ScreenText.Render());
            }
            session.Quit();
            return 0;
        }
    }
}
