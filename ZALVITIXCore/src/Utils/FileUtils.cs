/*
 * Builds file URLs and reads files through Unity's WWW, both synchronously and as promises. Errors
 * are wrapped in an exception that includes the URL.
 */
using System;
using System.IO;
using RSG;
using UnityEngine;

namespace ZALVITIX.Core.Utils
{
    public static class FileUtils
    {
        public static string CleanFileUrl(string absolutePath, string relativePath = "")
        {
            //In the Windows editor, we use the native file scheme file:///
            //This is because we can do more interesting operatios,
            //which we use to check the directory for new files to import.

            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                if (absolutePath.StartsWith("file://", StringComparison.Ordinal))
                {
                    String path = "file://" + Path.GetFullPath(Path.Combine(absolutePath.Replace("file://", ""), relativePath));
                    return path;
                }
            }

            // In every other case the two parts are joined with "/" unless relative is blank. For
            // example, "dir" and "x.txt" give "dir/x.txt".
            return string.IsNullOrWhiteSpace(relativePath) ? absolutePath : absolutePath + "/" + relativePath;
        }

        public static IPromise<string> ReadAllTextAsync(string url)
        {
            Promise<string> promise = new Promise<string>();
            WWW www = new WWW(url);

            // The promise is settled inside the callback passed to WWWRunner.RunWWW. An empty
            // error resolves it with the text, and any error rejects it.
            WWWRunner.RunWWW(www, () =>
            {
                if (String.IsNullOrEmpty(www.error))
                {
                    promise.Resolve(www.text);
                }
                else
                {
                    promise.Reject(GetException(url, www.error));
                }
            });

            return promise;
        }

        public static IPromise<byte[]> ReadAllBytesAsync(string url)
        {
            Promise<byte[]> promise = new Promise<byte[]>();
            WWW www = new WWW(url);

            WWWRunner.RunWWW(www, () =>
            {
                if (String.IsNullOrEmpty(www.error))
                {
                    promise.Resolve(www.bytes);
                }
                else
                {
                    promise.Reject(GetException(url, www.error));
                }
            });

            return promise;
        }

        public static string ReadAllText(string url)
        {
            WWW www = new WWW(url);

            // Busy-waits on isDone, so the calling thread is blocked until the request completes.
            while (!www.isDone)
            {

            }

            if (String.IsNullOrEmpty(www.error))
            {
                return www.text;
            }
            else
            {
                throw GetException(url, www.error);
            }
        }

        public static byte[] ReadAllBytes(string url)
        {
            WWW www = new WWW(url);

            while (!www.isDone) { }

            if (String.IsNullOrEmpty(www.error))
            {
                return www.bytes;
            }
            else
            {
                throw GetException(url, www.error);
            }
        }

        public static bool Exists(string url)
        {
            WWW www = new WWW(url);

            while (!www.isDone) { }

            // Any error, including a failed request, counts as the file not existing.
            return String.IsNullOrEmpty(www.error);
        }

        private static Exception GetException(string url, string error)
        {
            return new Exception(string.Format("Error reading file at URL {0}: {1}", url, error));
        }

        private static bool IsRunningInEditMode()
        {
            return Application.isEditor && !Application.isPlaying;
        }
    }
}
