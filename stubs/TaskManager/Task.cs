// Stand-in for the TaskManager helper: Task wraps a coroutine that a hidden runner starts at once.
using System.Collections;

public class Task
{
    private readonly IEnumerator _routine;
    private bool _running;
    private bool _stopped;

    public Task(IEnumerator routine, bool autoStart = true)
    {
        _routine = routine;
        if (autoStart)
        {
            Start();
        }
    }

    /// <summary>True from Start until the coroutine ends or is stopped.</summary>
    public bool Running
    {
        get { return _running; }
    }

    public void Start()
    {
        if (_running || _stopped || _routine == null)
        {
            return;
        }
        _running = true;
        TaskManager.Run(this, Wrap());
    }

    /// <summary>The coroutine runs no further step after Stop.</summary>
    public void Stop()
    {
        _stopped = true;
        _running = false;
        TaskManager.Forget(this);
    }

    private IEnumerator Wrap()
    {
        try
        {
            while (!_stopped && _routine.MoveNext())
            {
                yield return _routine.Current;
            }
        }
        finally
        {
            _running = false;
            TaskManager.Forget(this);
        }
    }
}
