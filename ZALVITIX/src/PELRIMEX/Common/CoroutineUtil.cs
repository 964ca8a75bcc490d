/*
 * Lets code outside MonoBehaviours run Unity coroutines, in play mode only, by hosting them on
 * persistent GameObjects created on first use. StartCoroutine and the stop methods share one
 * runner, so StopAllCoroutine affects everything started there. StartCoroutineOnObject instead
 * gives each coroutine its own CoroutineRunner component, tracked under a new Guid. That component
 * is removed when the coroutine ends or when StopCoroutineOnObject is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PELRIMEX.Common
{
    /// <summary>
    /// 协程管理类
    /// </summary>
    public static class CoroutineUtil
    {
        /// <summary>
        /// 协程挂载对象
        /// </summary>
        private static MonoBehaviour _coroutineRunner;

        /// <summary>
        /// 启动携程
        /// </summary>
        /// <param name="coroutine"></param>
        /// <returns></returns>
        public static Coroutine StartCoroutine(IEnumerator coroutine)
        {
            // Outside play mode this throws instead of creating the runner object.
            if (!Application.isPlaying)
            {
                throw new Exception("CoroutineUtil.StartCoroutine must be in play mode");
            }

            // The runner is created on first use and kept across scene loads. Unity's == treats a
            // destroyed runner as null, so the next call builds a new one.
            if (_coroutineRunner == null)
            {
                var go = new GameObject("CoroutineRunner");
                _coroutineRunner = go.AddComponent<PELRIMEXMonoBehaviour>();
                GameObject.DontDestroyOnLoad(_coroutineRunner.gameObject);
            }

            return _coroutineRunner.StartCoroutine(coroutine);
        }

        /// <summary>
        /// 关闭协程
        /// </summary>
        /// <param name="coroutine"></param>
        public static void StopCoroutine(IEnumerator coroutine)
        {
            // Pass the same enumerator instance that was started, since that instance identifies
            // the coroutine to stop.
            if (_coroutineRunner != null && coroutine != null)
            {
                _coroutineRunner.StopCoroutine(coroutine);
            }
        }

        /// <summary>
        /// 关闭协程
        /// </summary>
        /// <param name="coroutine"></param>
        public static void StopCoroutine(Coroutine coroutine)
        {
            if (_coroutineRunner != null && coroutine != null)
            {
                _coroutineRunner.StopCoroutine(coroutine);
            }
        }

        /// <summary>
        /// 关闭所有协程
        /// </summary>
        public static void StopAllCoroutine()
        {
            // Stops everything on the shared runner, such as bundle downloads and scene loads, but
            // not coroutines started with StartCoroutineOnObject.
            if (_coroutineRunner != null)
            {
                _coroutineRunner.StopAllCoroutines();
            }
        }

        /// <summary>
        /// 等待所有的YieldInstruction运行结束
        /// </summary>
        /// <param name="list"></param>
        /// <param name="proxy"></param>
        /// <returns></returns>
        public static Coroutine WaitForAll(IEnumerable<YieldInstruction> list, MonoBehaviour proxy = null)
        {
            // Instructions are awaited one after another, not together. WaitForSeconds(1) followed
            // by WaitForSeconds(2) takes about three seconds. A proxy, if given, hosts the wait
            // instead of the shared runner.
            var fun = WaitForAllCoroutine(list);
            return proxy != null ? proxy.StartCoroutine(fun) : StartCoroutine(fun);
        }

        /// <summary>
        /// 等待所有的YieldInstruction运行结束
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static Coroutine WaitForAll(params YieldInstruction[] list)
        {
            return WaitForAll(list, null);
        }

        private static IEnumerator WaitForAllCoroutine(IEnumerable<YieldInstruction> list)
        {
            foreach (var element in list)
            {
                yield return element;
            }
        }
        #region 对象池

        /// <summary>
        /// 协程的唯一ID和运行对象
        /// </summary>
        private static Dictionary<Guid, CoroutineRunner> _monoBehaviourCollection = new Dictionary<Guid, CoroutineRunner>();

        /// <summary>
        /// 运行协程对象的父对象
        /// </summary>
        private static GameObject _mainGameObject = null;

        /// <summary>
        /// StartCoroutine is hidden with new, so only calls made through a CoroutineRunner
        /// reference raise OnCoroutineFinished.
        /// </summary>
        public class CoroutineRunner : MonoBehaviour
        {
            public event Action OnCoroutineFinished;
            public new Coroutine StartCoroutine(IEnumerator coroutine)
            {

                return base.StartCoroutine(RunAndNotifyAfterwards(coroutine));
            }

            private IEnumerator RunAndNotifyAfterwards(IEnumerator coroutine)
            {

                // base.StartCoroutine is called here because the hiding method would wrap the
                // coroutine a second time. The event fires after the nested coroutine ends.
                yield return base.StartCoroutine(coroutine);
                if (OnCoroutineFinished != null)
                {
                    OnCoroutineFinished();
                }
            }
        }

        /// <summary>
        /// 在一个独立的gameObject下运行协程
        /// </summary>
        /// <param name="coroutine"></param>
        /// <returns>返回协程对象的唯一标识GUID，如果不关闭，可一直运行到游戏结束，请通过关闭协程的函数来关闭，不要调用StopCoroutine()</returns>
        public static Guid StartCoroutineOnObject(IEnumerator coroutine)
        {
            if (!Application.isPlaying)
            {
                throw new Exception("CoroutineUtil.StartCoroutineOnObject must be in play mode (or objects will leak)");
            }

            if (_mainGameObject == null)
            {
                _mainGameObject = new GameObject("CoroutineRunnerObject");
                GameObject.DontDestroyOnLoad(_mainGameObject);
            }
            // Each call adds its own runner component to one shared object. Its completion handler
            // removes that component using the captured id.
            var runner = _mainGameObject.AddComponent<CoroutineRunner>();

            var uniqueId = Guid.NewGuid();
            runner.OnCoroutineFinished += () => { StopCoroutineOnObject(uniqueId); };

            // The id is registered before the coroutine starts, so the completion handler can find
            // it.
            _monoBehaviourCollection.Add(uniqueId, runner);

            runner.StartCoroutine(coroutine);

            return uniqueId;
        }

        /// <summary>
        /// 关闭协程对象
        /// </summary>
        /// <param name="id">协程对象的唯一标识GUID</param>
        public static void StopCoroutineOnObject(Guid id)
        {
            // Unknown or already-removed IDs are ignored, so stopping twice is harmless.
            if (id != Guid.Empty && _monoBehaviourCollection.ContainsKey(id))
            {
                // Destroying the component stops its coroutines but leaves the shared object in
                // place for other runners.
                GameObject.Destroy(_monoBehaviourCollection[id]);
                _monoBehaviourCollection.Remove(id);
            }
        }
        #endregion
    }
}
