using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs actions on the main thread in its next Update, in the order they were queued.
/// </summary>
public class AsyncAction : MonoBehaviour
{
    private readonly List<Action> _queue = new List<Action>();

    public void QueueOnMainThread(Action action)
    {
        lock (_queue)
            _queue.Add(action);
    }

    private void Update()
    {
        Action[] actions;
        lock (_queue)
        {
            actions = _queue.ToArray();
            _queue.Clear();
        }
        foreach (var action in actions)
            action();
    }
}
