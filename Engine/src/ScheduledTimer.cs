using System.Threading;
using System;

public class ScheduledTimer
{
    private readonly Timer _timer;

    /// <summary>
    /// Constructor that will take a callback delegate and register a timer callback.  Timer is started at the discretion of the caller.
    /// </summary>
    public ScheduledTimer(TimerCallback timerCallback)
    {
        _timer = new Timer(timerCallback, null, TimeSpan.FromMilliseconds(-1),TimeSpan.FromMilliseconds(-1));
    }

    /// <summary>
    /// Start the timer
    /// </summary>
    public void Start(long period, long interval)
    {
        _timer.Change(TimeSpan.FromSeconds(period), TimeSpan.FromSeconds(interval));
        IsRunning = true;
    }

    /// <summary>
    /// Stop the timer
    /// </summary>
    public void Stop()
    {
        _timer.Change(TimeSpan.FromMilliseconds(-1), TimeSpan.FromMilliseconds(-1));
        IsRunning = false;
    }

    public bool IsRunning = false;
}
