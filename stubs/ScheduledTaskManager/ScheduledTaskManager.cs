// Stand-in for the ScheduledTaskManager helper: wait queues (seconds, frames, predicate) run on the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

public delegate void ScheduledTaskManagerDelegate();

public delegate bool UntilTaskPredicate(float elapsed);

/// <summary>
/// Queues made during a frame are first counted in the next frame's Update, whatever the update
/// order: WaitForFrame(n) runs its work n frames later (0 counts as 1), WaitFor(s) in the first
/// frame whose summed deltaTime reaches s, WaitUntil in the first frame its predicate is true.
/// </summary>
public class ScheduledTaskManager : MonoBehaviour
{
    private static ScheduledTaskManager _main;
    private readonly List<TaskQueue> _queues = new List<TaskQueue>();

    public static ScheduledTaskManager main
    {
        get
        {
            if (_main == null)
            {
                GameObject go = new GameObject("ScheduledTaskManager");
                DontDestroyOnLoad(go);
                _main = go.AddComponent<ScheduledTaskManager>();
            }
            return _main;
        }
    }

    private void Awake()
    {
        if (_main == null)
        {
            _main = this;
        }
    }

    public TaskQueue WaitFor(float seconds)
    {
        return Add(new TaskQueue(seconds, 0, null));
    }

    public TaskQueue WaitForFrame(int frames)
    {
        return Add(new TaskQueue(-1f, Math.Max(frames, 1), null));
    }

    public TaskQueue WaitUntil(UntilTaskPredicate predicate)
    {
        return Add(new TaskQueue(-1f, 0, predicate));
    }

    public void StopAllTaskQueues()
    {
        foreach (TaskQueue queue in _queues)
        {
            queue.done = true;
        }
        _queues.Clear();
    }

    private TaskQueue Add(TaskQueue queue)
    {
        queue.createdAt = Time.time;
        _queues.Add(queue);
        return queue;
    }

    private void Update()
    {
        float now = Time.time;
        float dt = Time.deltaTime;
        foreach (TaskQueue queue in _queues.ToArray())
        {
            if (queue.done || queue.createdAt == now)
            {
                continue;
            }
            try
            {
                if (queue.Step(dt))
                {
                    queue.done = true;
                    _queues.Remove(queue);
                    queue.Run();
                }
            }
            catch (Exception e)
            {
                queue.done = true;
                _queues.Remove(queue);
                Debug.LogError(e.ToString());
            }
        }
    }
}
