using System;
using System.Collections;
using UnityEngine;

namespace ZALVITIX.Core.Utils
{
    /// <summary>
    /// Runs coroutines and per-frame callbacks for code that is not a MonoBehaviour, on a
    /// "UnityRuntime" object that survives scene loads and is made again if it was destroyed.
    /// </summary>
    public static class UnityRuntime
    {
        private static Action _onUpdate;

        /// <summary>Raised every frame; subscribing makes sure the runner object exists.</summary>
        public static event Action OnUpdate
        {
            add { _onUpdate += value; _ = Runner; }
            remove { _onUpdate -= value; }
        }

        /// <summary>Raised when the application comes back from a pause.</summary>
        public static event Action OnWake;

        private static UnityRuntimeBehaviour _runner;

        public static int FrameCount
        {
            get { return Time.frameCount; }
        }

        private static UnityRuntimeBehaviour Runner
        {
            get
            {
                if (_runner == null)
                {
                    var go = new GameObject("UnityRuntime");
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    _runner = go.AddComponent<UnityRuntimeBehaviour>();
                }
                return _runner;
            }
        }

        public static Coroutine StartCoroutine(IEnumerator routine)
        {
            return Runner.StartCoroutine(routine);
        }

        public static void StopCoroutine(Coroutine routine)
        {
            if (routine != null && _runner != null)
                _runner.StopCoroutine(routine);
        }

        private class UnityRuntimeBehaviour : MonoBehaviour
        {
            private void Update()
            {
                if (_onUpdate != null)
                    _onUpdate();
            }

            private void OnApplicationPause(bool paused)
            {
                if (!paused && OnWake != null)
                    OnWake();
            }
        }
    }
}
