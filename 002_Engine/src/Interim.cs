// INTERIM: stands for the engine until SyncManager.cs compiles; removed when it joins the build.
public class SyncManager
{
    public static void SetSyncPaused(bool value)
    {
    }
}
