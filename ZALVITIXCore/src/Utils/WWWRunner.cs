using System;
using System.Collections;
using UnityEngine;

namespace ZALVITIX.Core.Utils
{
    /// <summary>
    /// Waits for a WWW request on UnityRuntime and then calls onDone.
    /// </summary>
    public static class WWWRunner
    {
        public static void RunWWW(WWW www, Action onDone)
        {
            UnityRuntime.StartCoroutine(Run(www, onDone));
        }

        private static IEnumerator Run(WWW www, Action onDone)
        {
            yield return www;
            onDone();
        }
    }
}
