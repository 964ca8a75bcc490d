/*
 * Wraps a task obtained from CoroutineTaskManager around an enumerator. It forwards start, stop,
 * pause, resume and the running and paused state to that task, and re-raises the task's finished
 * notice through its own Finished event. Unless autoStart is false, the enumerator starts during
 * construction.
 */
using System.Collections;

public class CoroutineTask
{
    public delegate void FinishedHandler(bool manual);
    public event FinishedHandler Finished;

    private CoroutineTaskManager.Task _task;

    public CoroutineTask(IEnumerator c, bool autoStart = true)
    {
        _task = CoroutineTaskManager.CreateTask(c);
        _task.Finished += TaskFinished;
        if (autoStart)
            Start();
    }

    public bool Running { get { return _task.Running; } }
    public bool Paused { get { return _task.Paused; } }

    public void Start()
    {
        _task.Start();
    }

    public void Stop()
    {
        _task.Stop();
    }

    public void Pause()
    {
        _task.Pause();
    }

    public void Resume()
    {
        _task.Resume();
    }

    private void TaskFinished(bool manual)
    {
        if (Finished != null)
            Finished(manual);
    }
}
