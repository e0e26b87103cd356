/// <summary>
/// Request counters that the Diagnostic dialog reads and resets when it shows them (showRequestCounters). Nothing in
/// this build counts requests and no dialog asks for them, so there is nothing to read or reset.
/// </summary>
public class CounterRegistry
{
    public static readonly CounterRegistry Instance = new CounterRegistry();

    public void ReadToSettings()
    {
    }
}

public static class CounterReset
{
    public static void Reset()
    {
    }
}
