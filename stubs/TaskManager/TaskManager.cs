// Stand-in for the TaskManager helper: the hidden runner of Task coroutines; StopCoroutines stops them all.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TaskManager : MonoBehaviour
{
    private static TaskManager _runner;
    private static readonly List<Task> _tasks = new List<Task>();

    internal static void Run(Task task, IEnumerator routine)
    {
        if (_runner == null)
        {
            // A lost runner took its coroutines with it.
            foreach (Task old in _tasks.ToArray())
            {
                old.Stop();
            }
            GameObject go = new GameObject("TaskManager");
            DontDestroyOnLoad(go);
            _runner = go.AddComponent<TaskManager>();
        }
        _tasks.Add(task);
        _runner.StartCoroutine(routine);
    }

    internal static void Forget(Task task)
    {
        _tasks.Remove(task);
    }

    public static void StopCoroutines()
    {
        foreach (Task task in _tasks.ToArray())
        {
            task.Stop();
        }
        if (_runner != null)
        {
            _runner.StopAllCoroutines();
        }
    }
}
