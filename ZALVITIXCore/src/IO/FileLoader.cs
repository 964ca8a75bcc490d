using UnityEngine;

using System.Collections;

namespace ZALVITIX.Core.IO
{
    /// <summary>
    /// A utility class that wraps the <c>WWW</c> class.
    /// </summary>
    public class FileLoader
    {
        /// <summary>
        /// (Property) Coroutine for the text content loading.
        /// </summary>
        public IEnumerator Process { get { return _process; } }
        /// <summary>
        /// (Property) The file content after the load has finished.
        /// </summary>
        public string FileContent { get; private set; }


        /// <summary>
        /// (Private) A caching variable of the loading coroutine.
        /// </summary>
        private readonly IEnumerator _process;


        /// <summary>
        /// Construct an instance of the FileLoader.
        /// </summary>
        /// <param name="url">
        /// Url of the file.
        /// </param>
        public FileLoader(string url)
        {
            // Creating the iterator does not start the load; nothing runs until a caller iterates
            // Process, for example by starting it as a coroutine.
            _process = LoadTextAsync(url);
        }


        /// <summary>
        /// (Private) Process that load the file with the given URL as raw string.
        /// </summary>
        /// <param name="url">The file URL.</param>
        /// <returns>Coroutine for the file loading.</returns>
        private IEnumerator LoadTextAsync(string url)
        {
            // Stays null when the request fails, so the load throws below.
            string text = null;
            using (WWW www = new WWW(url))
            {
                // Wait until the file is fully loaded:
                yield return www;
                // On error a log entry is written and text stays null.
                if (string.IsNullOrEmpty(www.error))
                    text = www.text;
                else
                    Debug.LogError("Error loading file with error: " + www.error + "\nURL: " + url);
            }

            if (text == null)
                throw new System.NullReferenceException(
                    string.Format("Could not load the file at Url {0}!", url));
            FileContent = text;
        }
    }
}
