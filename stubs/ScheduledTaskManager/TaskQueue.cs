// Stand-in for the ScheduledTaskManager helper: one wait queue; Then sets the work run when the wait is over.

public class TaskQueue
{
    private readonly float _seconds;
    private readonly int _frames;
    private readonly UntilTaskPredicate _until;
    private ScheduledTaskManagerDelegate _work;
    private float _elapsed;
    private int _ticks;
    internal float createdAt;
    internal bool done;

    internal TaskQueue(float seconds, int frames, UntilTaskPredicate until)
    {
        _seconds = seconds;
        _frames = frames;
        _until = until;
    }

    public void Then(ScheduledTaskManagerDelegate work)
    {
        _work = work;
    }

    /// <summary>Counts one frame; true when the wait is over.</summary>
    internal bool Step(float dt)
    {
        _ticks++;
        _elapsed += dt;
        if (_until != null)
        {
            return _until(_elapsed);
        }
        if (_frames > 0)
        {
            return _ticks >= _frames;
        }
        return _elapsed >= _seconds - 0.0001f;
    }

    internal void Run()
    {
        if (_work != null)
        {
            _work();
        }
    }
}
