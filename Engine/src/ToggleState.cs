/// <summary>
/// The session of a configured engine; SyncManager makes one when it starts. It holds no state yet.
/// </summary>
public class ToggleState
{
}
