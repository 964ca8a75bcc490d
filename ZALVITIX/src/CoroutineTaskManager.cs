/*
 * Wraps an IEnumerator in a Task whose Run coroutine, started on UnityRuntime, advances it one
 * yield at a time. Between steps it checks the Running and Paused flags, which Stop, Pause and
 * Resume set from outside. Finished tells whether Stop ended the run or the wrapped coroutine ran
 * out.
 */
using System.Collections;
using ZALVITIX.Core.Utils;

/// <summary>
/// Coroutines that can be started, paused, resumed and stopped from outside, run on UnityRuntime.
/// </summary>
public static class CoroutineTaskManager
{
    public class Task
    {
        public delegate void FinishedHandler(bool manual);
        public event FinishedHandler Finished;

        private readonly IEnumerator _coroutine;
        private bool _stopped;

        public bool Running { get; private set; }
        public bool Paused { get; private set; }

        public Task(IEnumerator coroutine)
        {
            _coroutine = coroutine;
        }

        public void Start()
        {
            Running = true;
            UnityRuntime.StartCoroutine(Run());
        }

        public void Stop()
        {
            _stopped = true;
            Running = false;
        }

        public void Pause()
        {
            Paused = true;
        }

        public void Resume()
        {
            Paused = false;
        }

        private IEnumerator Run()
        {
            // Waiting one frame first lets a Stop or Pause called right after Start take effect
            // before the wrapped coroutine takes its first step.
            yield return null;
            while (Running)
            {
                if (Paused)
                {
                    yield return null;
                }
                else if (_coroutine != null && _coroutine.MoveNext())
                {
                    // Passing on the wrapped coroutine's Current lets Unity honour its yield
                    // instructions, such as waits.
                    yield return _coroutine.Current;
                }
                else
                {
                    Running = false;
                }
            }
            // Stop only clears Running, so the loop exits at its next check; manual is true only
            // then.
            if (Finished != null)
                Finished(_stopped);
        }
    }

    public static Task CreateTask(IEnumerator coroutine)
    {
        return new Task(coroutine);
    }
}
