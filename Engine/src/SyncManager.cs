/*
 * Runs periodic two-way synchronisation between local folders and cloud storage prefixes, one
 * configured pair at a time. A ScheduledTimer calls OnTimer, which either retries configuration or
 * runs ExecuteSyncCycle. In a cycle, each active pair gets a direction from DecidePairDirection.
 * Its local tree, cloud tree and stored index (StateStore) are then compared item by item, and the
 * chosen transfers are queued on a CommandScheduler. Scheduler callbacks update shared counters
 * and index records, and once PendingOperations drains they report a round summary through the
 * result event. Static helpers at the end create marker objects and list folders for an account
 * without needing a manager instance.
 */
using TorbeRo.Box.Engine;
using TorbeRo.Client;
using TorbeRo.Client.Command;
using TorbeRo.Client.Options;
using TorbeRo.S3Client;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Messages = Localization.Messages;

/// <summary>
/// Holds every pair's settings and working lists in PairStates, the round state in SyncPhase, and
/// counters that both the timer thread and scheduler callbacks change. Settings come in through the
/// constructor or ApplySettings, after which OnTimer drives ExecuteSyncCycle.
/// </summary>
public class SyncManager
{
    /// <summary>
    /// Per-pair working state, one instance for each entry of settings.PairSettings at the same
    /// position, so every pairIndex argument indexes both lists. ApplySettings rebuilds these
    /// objects rather than updating them.
    /// </summary>
    public class PairState
    {
        /// <summary>
        /// Copied from the pair's Active setting; ExecuteSyncCycle skips inactive pairs that lie
        /// inside the active range.
        /// </summary>
        public bool IsActive;
        /// <summary>
        /// Copied from the common options when the pair's Settings is CommonUnique.common, and
        /// otherwise from the pair's own DeleteToTrash value.
        /// </summary>
        public YesNo DeleteToTrashOverride;
        public StorageClient Storage;
        /// <summary>
        /// Direction chosen by DecidePairDirection for the current round; DecideSyncAction skips
        /// its timestamp comparison when this is OnlyUpload.
        /// </summary>
        public SyncOperation PairAction;
        /// <summary>
        /// Set to yes at the start of DecidePairDirection and to no when the cloud stamp was
        /// unreadable or came back as DateTime.MinValue. ExecuteSyncCycle then sends an
        /// UploadMarker probe even for an OnlyDownload round.
        /// </summary>
        public YesNo CloudCheckNeeded;
        /// <summary>
        /// Stamp of the pair's marker object in the cloud. It is DateTime.MinValue after a read
        /// failure and DateTime.MaxValue when GetStamp returned MinValue, so the second case
        /// compares newer than any stored time.
        /// </summary>
        public DateTime LastCloudTime;
        /// <summary>
        /// Set from Messages.t() for every pair; it is the middle segment of RemotePrefix and of
        /// the marker paths.
        /// </summary>
        public string SystemFolder;
        public string ProbeRoot;
        /// <summary>
        /// Key passed to every StateStore call for this pair, both for its timestamp and for its
        /// item records.
        /// </summary>
        public string StateKey;
        /// <summary>
        /// MD5 of LocalFolder followed by RemotePrefix. ProbeRemoteTime uses it as the temp file
        /// name, so pairs with different folders get different probe files.
        /// </summary>
        public string FolderHash;
        public string Label;
        public string DisplayName;
        /// <summary>
        /// Local root of the pair; local StoragePath values are relative to it.
        /// </summary>
        public string LocalFolder;
        /// <summary>
        /// Full cloud prefix of the pair: BucketName, Messages.O(), SystemFolder, Messages.O() and
        /// CloudFolder. Cloud entries have this prefix and Messages.O() stripped to form their
        /// StoragePath.
        /// </summary>
        public string RemotePrefix;
        /// <summary>
        /// Logs pass this through StringCodec.DecodeBase64, and ProbeRemoteTime uses it as the
        /// probe's StoragePath.
        /// </summary>
        public string CloudFolder;
        /// <summary>
        /// Result of the last local scan; each StoragePath is the full path without LocalFolder and
        /// Messages.o(), and it keeps the Messages.o() form between segments.
        /// </summary>
        public List<SyncRequest> LocalItems;
        /// <summary>
        /// Result of the last cloud scan. StoragePath uses Messages.O() between segments, so
        /// lookups against LocalItems and FileIndex convert it with Replace first.
        /// </summary>
        public List<SyncRequest> CloudItems;
        /// <summary>
        /// Stored index of the last synced state, filled by LoadState; the decision methods read
        /// Path, ModifiedUtc, ServerModifiedUtc and Etag, and write Action and Revision.
        /// </summary>
        public FolderState FileIndex;
        /// <summary>
        /// Local items that ReconcileLocalItems decided to delete. They wait here until
        /// ProcessTrash drops nested entries and queues DeleteFromLocal for the rest.
        /// </summary>
        public List<SyncRequest> TrashItems;
        public StorageFile LastProbe;
        private AutoResetEvent signal = new AutoResetEvent(false);
        /// <summary>
        /// Replaced with the account's bucket name when ApplySettings or the constructor builds the
        /// pair.
        /// </summary>
        public string BucketName = Messages.P();
    }

    /// <summary>
    /// Re-entry flag for OnTimer. Monitor locks this guard object itself, not LockTarget, and holds
    /// the lock only while IsBusy is read or written, so the sync work runs outside the lock.
    /// </summary>
    private class ReentryGuard
    {
        public object LockTarget;
        public bool IsBusy;

        public ReentryGuard(object lockTarget, bool isBusy)
        {
            LockTarget = lockTarget;
            IsBusy = isBusy;
        }
    }

    private ProductSettings loadedSettings;

    /// <summary>
    /// Static, so every SyncManager shares it. When true, the next ExecuteSyncCycle in either mode
    /// re-runs ApplySettings, which sets the flag back to false.
    /// </summary>
    private static bool syncPaused = false;

    /// <summary>
    /// Static trash setting taken from CommonOptions by the constructor, ApplySettings and
    /// OnSettingsSaved; the per-pair choice is kept in PairState.DeleteToTrashOverride.
    /// </summary>
    public static bool DeleteToTrash = false;

    /// <summary>
    /// Bounds of DateTime expressed in whole seconds, set in the constructor.
    /// </summary>
    public long MinTimestamp;

    public long MaxTimestamp;

    /// <summary>
    /// 1 when settings and accounts were accepted and 0 otherwise; while it is 0, OnTimer calls
    /// StartSync instead of running a round.
    /// </summary>
    public int IsConfigured;

    public string StatusMessage;

    public DateTime LastSyncTime;

    /// <summary>
    /// Round state: 0 idle, 1 while ExecuteSyncCycle walks the pairs, 2 after the last active pair
    /// queued work, and 3 after the last active pair needed none. A round starts only from 0, and
    /// ReportSyncResult sets it back to 0.
    /// </summary>
    public int SyncPhase;

    /// <summary>
    /// FirstActivePair and ActivePairIndex hold the index of the first active pair, and
    /// LastActivePair holds the last one, or -1 when no pair is active; ExecuteSyncCycle walks that
    /// range.
    /// </summary>
    public int FirstActivePair;

    public int ActivePairIndex;

    public int LastActivePair;

    /// <summary>
    /// SyncStopwatch and ComparisonStopwatch are reset for each pair in ExecuteSyncCycle. The state
    /// and scan stopwatches are only started and stopped in RunIndexPhases and are not reset in
    /// this class, so their times add up.
    /// </summary>
    public Stopwatch SyncStopwatch;

    public Stopwatch ComparisonStopwatch;

    public Stopwatch LocalScanStopwatch;

    public Stopwatch RemoteScanStopwatch;

    public Stopwatch StateStopwatch;

    public string BasePath;

    public string BaseName;

    public string VersionString;

    public MetadataDatabase StateStore;

    public ScheduledTimer SyncTimer;

    private ReentryGuard guard;

    /// <summary>
    /// Set to cloud by the constructor and ApplySettings. With cloud priority, DecideSyncAction
    /// compares the server LastModified with ServerModifiedUtc, and RefreshCloudItems does not call
    /// CaptureModifiedTimes.
    /// </summary>
    public DateProirity SyncPriority;

    public ManualAuto SyncMode;

    /// <summary>
    /// Passed as the timer's second argument; OnSettingsSaved restarts the timer when the saved
    /// value differs.
    /// </summary>
    public long SyncPeriod;

    public List<string> CollectedNames;

    public StorageClient ActiveStorage;

    public string ProductName;

    /// <summary>
    /// OperationCount counts queued transfers for the summary and is reset per round by
    /// ResetCounters. PendingOperations counts scheduler items not yet reported complete, and it
    /// must reach 0 before OnCommandStatusChanged reports.
    /// </summary>
    public int OperationCount;

    public int PendingOperations;

    /// <summary>
    /// Set when the last active pair finishes its decisions; OnCommandStatusChanged reports only
    /// while this is true.
    /// </summary>
    public bool SummaryPending;

    /// <summary>
    /// Every completion, whether or not it succeeded, increments CompletedCount. The per-kind
    /// counts below are incremented and then decremented again on failure, so they end up counting
    /// only Done items.
    /// </summary>
    public int CompletedCount;

    /// <summary>
    /// Incremented for each QueueTransfer call, Trash included; the manual-mode checks use it to
    /// tell whether the round has queued anything.
    /// </summary>
    public int QueuedCount;

    public int DeletedLocalCount;

    public int DeletedCloudCount;

    public int UploadedCount;

    public int DownloadedCount;

    private CommandScheduler scheduler;

    /// <summary>
    /// Signalled at the end of every OnCommandStatusChanged call.
    /// </summary>
    private AutoResetEvent completionEvent;

    public List<PairState> PairStates;

    public ToggleState SyncSession;

    /// <summary>
    /// StateStore transaction of the pair being processed; OnTimer rolls it back when a cycle
    /// throws.
    /// </summary>
    private SQLiteTransaction transaction;

    /// <summary>
    /// Event backing fields; each one is changed only through its Add and Remove methods below.
    /// </summary>
    private EventHandler<EventArgs> syncStarted;

    private EventHandler<TransferProgressEventArgs> syncResultReported;

    private EventHandler<TransferProgressEventArgs> itemProcessed;

    private EventHandler<TransferProgressEventArgs> itemStateChanged;

    private EventHandler<EventArgs> statusChanged;

    /// <summary>
    /// Affects every instance, because syncPaused is static.
    /// </summary>
    public static void SetSyncPaused(bool paused)
    {
        syncPaused = paused;
    }

    public bool IsSyncPaused()
    {
        return syncPaused;
    }

    /// <summary>
    /// Accepts the settings only when there is at least one pair and at least one account.
    /// Otherwise it marks the manager unconfigured and restarts the timer with 30 and 30, so
    /// OnTimer retries through StartSync. On the valid path ApplySettings repeats the same check.
    /// </summary>
    public void Configure(ProductSettings settings, Accounts accounts)
    {
        if (settings.PairSettings == null || settings.PairSettings.Count <= 0 || accounts.CBSettingsCollection == null || accounts.CBSettingsCollection.Count <= 0)
        {
            IsConfigured = 0;
            SyncTimer.Stop();
            SyncTimer.Start(30L, 30L);
        }
        else
        {
            IsConfigured = 1;
            this.ApplySettings(settings, accounts);
        }
    }

    /// <summary>
    /// Rebuilds PairStates from the settings. It reads the trash flag, finds the first and last
    /// active pairs, and creates a StorageClient for each pair from its account. It then derives
    /// the paths and the hash, and restarts the timer with 0 and SyncPeriod. A pair whose account
    /// ID is not registered stops the rebuild.
    /// </summary>
    public void ApplySettings(ProductSettings settings, Accounts accounts)
    {
        // Cleared before the check, so a rejected configuration leaves no pairs behind.
        PairStates.Clear();
        if (settings.PairSettings == null || settings.PairSettings.Count <= 0 || accounts.CBSettingsCollection == null || accounts.CBSettingsCollection.Count <= 0)
        {
            IsConfigured = 0;
            SyncTimer.Stop();
            SyncTimer.Start(30L, 30L);
        }
        else
        {
            IsConfigured = 1;
            if (settings.CommonOptions.DeleteToTrash == YesNo.no)
            {
                DeleteToTrash = false;
            }
            else
            {
                DeleteToTrash = true;
            }
            // Example: Active flags false, true, false, true make this loop set ActivePairIndex
            // and FirstActivePair to 1, and the loop below leaves LastActivePair at 3. With no
            // active pair, FirstActivePair stays 0, ActivePairIndex keeps its previous value and
            // LastActivePair stays -1.
            FirstActivePair = 0;
            for (int j = 0; j < settings.PairSettings.Count; j++)
            {
                if (settings.PairSettings[j].Active)
                {
                    ActivePairIndex = j;
                    FirstActivePair = ActivePairIndex;
                    break;
                }
            }
            SyncPriority = DateProirity.cloud;
            SyncMode = settings.CommonOptions.SyncType;
            SyncPeriod = settings.CommonOptions.SyncPeriod;
            if (settings.PairSettings.Count != 0)
            {
                LastActivePair = -1;
                for (int k = 0; k < settings.PairSettings.Count; k++)
                {
                    PairState item = new PairState();
                    PairStates.Add(item);
                    // The account is looked up by ID in the static
                    // ProductSettings.RegisteredAccounts. The accounts argument is only checked
                    // for being empty.
                    SolleToAccountSettings byId = ProductSettings.RegisteredAccounts.GetById(settings.PairSettings[k].AccountID.ToString());
                    if (byId == null)
                    {
                        // A missing account returns in mid-loop. PairStates keeps the pairs built
                        // so far, plus the empty PairState just added, and IsConfigured drops to
                        // 0, so OnTimer retries through StartSync.
                        IsConfigured = 0;
                        Log.ErrorFormat(Messages.s(), settings.PairSettings[k].AccountID.ToString(), settings.PairSettings[k].ID);
                        SyncTimer.Stop();
                        SyncTimer.Start(30L, 30L);
                        return;
                    }
                    // Each pair gets its own StorageClient built from its account settings, and
                    // every cloud call for that pair goes through it.
                    PairStates[k].Storage = StoreFactory.CreateStore(byId.Settings);
                    PairStates[k].DisplayName = settings.PairSettings[k].Name;
                    PairStates[k].SystemFolder = Messages.t();
                    PairStates[k].IsActive = settings.PairSettings[k].Active;
                    if (PairStates[k].IsActive)
                    {
                        LastActivePair = k;
                    }
                    PairStates[k].LocalFolder = settings.PairSettings[k].LocalFolder;
                    PairStates[k].BucketName = byId.BucketName;
                    PairStates[k].CloudFolder = settings.PairSettings[k].CloudFolder;
                    PairStates[k].RemotePrefix = PairStates[k].BucketName + Messages.O() + PairStates[k].SystemFolder + Messages.O() + PairStates[k].CloudFolder;
                    PairStates[k].LocalItems = new List<SyncRequest>();
                    PairStates[k].FileIndex = new FolderState();
                    PairStates[k].CloudItems = new List<SyncRequest>();
                    PairStates[k].TrashItems = new List<SyncRequest>();
                    // The hash changes when either the local folder or the remote prefix changes,
                    // and with it the name of the probe temp file.
                    PairStates[k].FolderHash = StringCodec.GetMd5Hash(PairStates[k].LocalFolder + PairStates[k].RemotePrefix);
                    if (settings.PairSettings[k].Settings == CommonUnique.common)
                    {
                        PairStates[k].DeleteToTrashOverride = settings.CommonOptions.DeleteToTrash;
                    }
                    else
                    {
                        PairStates[k].DeleteToTrashOverride = settings.PairSettings[k].DeleteToTrash;
                    }
                }
            }
            BasePath = settings.BaseSettings.Path;
            BaseName = settings.BaseSettings.Name;
            VersionString = settings.BaseSettings.VersionString;
            // The store object is kept across ApplySettings calls, and ComputeItemHashes runs
            // against the rebuilt pairs each time.
            if (StateStore == null)
            {
                StateStore = new MetadataDatabase(this);
            }
            StateStore.ComputeItemHashes(this);
            SetSyncPaused(false);
            SyncTimer.Stop();
            // OnTimer returns at once for ticks that arrive while a round is still running, so a
            // short period does not stack rounds.
            SyncTimer.Start(0L, SyncPeriod);
        }
    }

    /// <summary>
    /// Creates the stopwatches, scheduler and timer first, hooks the scheduler events and the
    /// settings Saved event, and then runs the same checks and pair setup as ApplySettings. On the
    /// valid path it creates a new StateStore and SyncSession and does not call ComputeItemHashes.
    /// </summary>
    public SyncManager(ProductSettings settings, Accounts accounts)
    {
        loadedSettings = new ProductSettings();
        // DateTime.MinValue.Ticks is 0, which gives 0. DateTime.MaxValue.Ticks is
        // 3155378975999999999, and dividing it by 10000000 ticks per second gives 315537897599.
        MinTimestamp = DateTime.MinValue.Ticks / TimeSpan.TicksPerSecond;
        MaxTimestamp = DateTime.MaxValue.Ticks / TimeSpan.TicksPerSecond;
        SyncStopwatch = new Stopwatch();
        ComparisonStopwatch = new Stopwatch();
        LocalScanStopwatch = new Stopwatch();
        RemoteScanStopwatch = new Stopwatch();
        StateStopwatch = new Stopwatch();
        scheduler = new CommandScheduler();
        completionEvent = new AutoResetEvent(false);
        PairStates = new List<PairState>();
        // Constructing a manager switches ChunkTransparency off in the shared AppContext settings.
        AppContext.GetInstance().GetSettings().AdvancedOptions.ChunkTransparency = false;
        // Completion events drive the counters and index records, status events drive the
        // end-of-round summary, and progress events are forwarded as item state changes.
        scheduler.AddCommandStatusChanged(new EventHandler<QueueItemEventArgs>(OnQueueItemCompleted));
        scheduler.AddCommandStatusChanged(new EventHandler<EventArgs>(OnCommandStatusChanged));
        scheduler.AddCommandStatusChanged(new EventHandler<TransferProgressEventArgs>(OnTransferProgress));
        ProductSettings.Instance.Saved += new EventHandler<EventArgs>(OnSettingsSaved);
        // Created before the configuration check so that both branches can stop and restart it.
        SyncTimer = new ScheduledTimer(new TimerCallback(OnTimer));
        // The guard starts out not busy, so the first timer tick can run.
        guard = new ReentryGuard(this, false);
        if (settings.PairSettings == null || settings.PairSettings.Count <= 0 || accounts.CBSettingsCollection == null || accounts.CBSettingsCollection.Count <= 0)
        {
            IsConfigured = 0;
            Log.ErrorFormat(Messages.T());
            SyncTimer.Stop();
            SyncTimer.Start(30L, 30L);
        }
        else
        {
            IsConfigured = 1;
            if (settings.CommonOptions.DeleteToTrash == YesNo.no)
            {
                DeleteToTrash = false;
            }
            else
            {
                DeleteToTrash = true;
            }
            FirstActivePair = 0;
            for (int j = 0; j < settings.PairSettings.Count; j++)
            {
                if (settings.PairSettings[j].Active)
                {
                    ActivePairIndex = j;
                    FirstActivePair = ActivePairIndex;
                    break;
                }
            }
            SyncPriority = DateProirity.cloud;
            SyncMode = settings.CommonOptions.SyncType;
            SyncPeriod = settings.CommonOptions.SyncPeriod;
            if (settings.PairSettings.Count != 0)
            {
                LastActivePair = -1;
                for (int k = 0; k < settings.PairSettings.Count; k++)
                {
                    PairState item = new PairState();
                    PairStates.Add(item);
                    SolleToAccountSettings byId = ProductSettings.RegisteredAccounts.GetById(settings.PairSettings[k].AccountID.ToString());
                    if (byId == null)
                    {
                        IsConfigured = 0;
                        Log.ErrorFormat(Messages.s(), settings.PairSettings[k].AccountID.ToString(), settings.PairSettings[k].ID);
                        SyncTimer.Stop();
                        SyncTimer.Start(30L, 30L);
                        return;
                    }
                    PairStates[k].Storage = StoreFactory.CreateStore(byId.Settings);
                    PairStates[k].DisplayName = settings.PairSettings[k].Name;
                    PairStates[k].SystemFolder = Messages.t();
                    PairStates[k].IsActive = settings.PairSettings[k].Active;
                    if (PairStates[k].IsActive)
                    {
                        LastActivePair = k;
                    }
                    PairStates[k].LocalFolder = settings.PairSettings[k].LocalFolder;
                    PairStates[k].BucketName = byId.BucketName;
                    PairStates[k].CloudFolder = settings.PairSettings[k].CloudFolder;
                    PairStates[k].RemotePrefix = PairStates[k].BucketName + Messages.O() + PairStates[k].SystemFolder + Messages.O() + PairStates[k].CloudFolder;
                    PairStates[k].LocalItems = new List<SyncRequest>();
                    PairStates[k].FileIndex = new FolderState();
                    PairStates[k].CloudItems = new List<SyncRequest>();
                    PairStates[k].TrashItems = new List<SyncRequest>();
                    PairStates[k].FolderHash = StringCodec.GetMd5Hash(PairStates[k].LocalFolder + PairStates[k].RemotePrefix);
                    if (settings.PairSettings[k].Settings == CommonUnique.common)
                    {
                        PairStates[k].DeleteToTrashOverride = settings.CommonOptions.DeleteToTrash;
                    }
                    else
                    {
                        PairStates[k].DeleteToTrashOverride = settings.PairSettings[k].DeleteToTrash;
                    }
                }
            }
            BasePath = settings.BaseSettings.Path;
            BaseName = settings.BaseSettings.Name;
            VersionString = settings.BaseSettings.VersionString;
            // When the constructor takes the rejecting branch, StateStore stays null until a later
            // ApplySettings creates it.
            StateStore = new MetadataDatabase(this);
            SyncSession = new ToggleState();
            SetSyncPaused(false);
            SyncTimer.Stop();
            SyncTimer.Start(0L, SyncPeriod);
        }
    }

    /// <summary>
    /// Reloads the settings file into loadedSettings and applies only SyncPeriod and DeleteToTrash;
    /// the pairs are not rebuilt here. Any exception is logged at info level.
    /// </summary>
    private void OnSettingsSaved(object sender, EventArgs e)
    {
        try
        {
            loadedSettings = ProductSettings.Load(ProductSettings.ProductSettingsFullPath);
            long previousPeriod = SyncPeriod;
            SyncPeriod = loadedSettings.CommonOptions.SyncPeriod;
            // Only a changed period restarts the timer, which it does with 0 and the new period.
            if (previousPeriod != SyncPeriod)
            {
                Log.InfoFormat(Messages.U(), SyncPeriod.ToString());
                SyncTimer.Stop();
                SyncTimer.Start(0L, SyncPeriod);
            }
            if (loadedSettings.CommonOptions.DeleteToTrash == YesNo.no)
            {
                DeleteToTrash = false;
            }
            else
            {
                DeleteToTrash = true;
            }
        }
        catch (Exception)
        {
            Log.InfoFormat(Messages.u());
        }
    }

    /// <summary>
    /// The old list is cleared before it is replaced, so any other holder of that list object sees
    /// it empty.
    /// </summary>
    public void RefreshLocalItems(int pairIndex)
    {
        PairStates[pairIndex].LocalItems.Clear();
        PairStates[pairIndex].LocalItems = ScanLocalItems(pairIndex);
    }

    /// <summary>
    /// Lists the pair's local folder recursively through a SettingsStorageClient over
    /// PhysicalFileSettings, and wraps each entry in a SyncRequest tagged with the pair index.
    /// StoragePath is then made relative by replacing LocalFolder followed by Messages.o() with
    /// Messages.P(). String.Replace replaces every match, not only the leading one.
    /// </summary>
    private List<SyncRequest> ScanLocalItems(int pairIndex)
    {
        PhysicalFileSettings settings = new PhysicalFileSettings();
        StorageClient localClient = new SettingsStorageClient(settings);
        StorageFolder root = localClient.GetRoot();
        StorageFolder folder = root.GetFolder(PairStates[pairIndex].LocalFolder);
        folder.Refresh();
        StorageListOptions options = null;
        List<StorageEntry> entries = folder.ListRecursive(options);
        List<SyncRequest> requests = new List<SyncRequest>();
        foreach (StorageEntry entry in entries)
        {
            requests.Add(new SyncRequest(entry, pairIndex));
        }
        for (int i = 0; i < requests.Count; i++)
        {
            requests[i].StoragePath = requests[i].GetFullPath().Replace(PairStates[pairIndex].LocalFolder + Messages.o(), Messages.P());
        }
        return requests;
    }

    /// <summary>
    /// RunIndexPhases calls this at the start of ApplyCloudChanges, so each download round begins
    /// with no deferred local deletions.
    /// </summary>
    public void ClearTrashItems(int pairIndex)
    {
        PairStates[pairIndex].TrashItems.Clear();
    }

    /// <summary>
    /// Replaces CloudItems with a recursive listing under RemotePrefix, then strips RemotePrefix
    /// and Messages.O() from each full path. When SyncPriority is local, each item's original
    /// modified time is read first.
    /// </summary>
    public void RefreshCloudItems(int pairIndex)
    {
        PairStates[pairIndex].CloudItems.Clear();
        List<StorageEntry> source = ListCloudEntries(pairIndex);
        PairStates[pairIndex].CloudItems = ToSyncRequests(source, pairIndex);
        if (SyncPriority == DateProirity.local)
        {
            CaptureModifiedTimes(PairStates[pairIndex].CloudItems);
        }
        TrimCloudPaths(PairStates[pairIndex].CloudItems, pairIndex);
    }

    /// <summary>
    /// The listing starts at RemotePrefix through the pair's own StorageClient, so objects outside
    /// the pair's cloud folder are not seen.
    /// </summary>
    private List<StorageEntry> ListCloudEntries(int pairIndex)
    {
        StorageFolder root = PairStates[pairIndex].Storage.GetRoot();
        StorageFolder folder = root.GetFolder(PairStates[pairIndex].RemotePrefix);
        StorageListOptions options = null;
        return folder.ListRecursive(options);
    }

    /// <summary>
    /// The pair index goes into each SyncRequest; OnQueueItemCompleted later reads PairIndex from
    /// completed items to find their pair.
    /// </summary>
    private List<SyncRequest> ToSyncRequests(List<StorageEntry> entries, int pairIndex)
    {
        List<SyncRequest> requests = new List<SyncRequest>();
        foreach (StorageEntry entry in entries)
        {
            requests.Add(new SyncRequest(entry, pairIndex));
        }
        return requests;
    }

    /// <summary>
    /// Parallel.ForEach lets the GetOriginalModifiedTime calls for different items run at the same
    /// time.
    /// </summary>
    private void CaptureModifiedTimes(List<SyncRequest> items)
    {
        DateTime modifiedTime;
        Parallel.ForEach<SyncRequest>(items, delegate(SyncRequest item)
        {
            modifiedTime = item.GetOriginalModifiedTime();
        });
    }

    /// <summary>
    /// Example: a full path made of RemotePrefix, Messages.O() and "x" becomes "x" with
    /// Messages.P() in place of the prefix.
    /// </summary>
    private void TrimCloudPaths(List<SyncRequest> items, int pairIndex)
    {
        for (int j = 0; j < items.Count; j++)
        {
            items[j].StoragePath = items[j].GetFullPath().Replace(PairStates[pairIndex].RemotePrefix + Messages.O(), Messages.P());
        }
    }

    /// <summary>
    /// Fills the pair's FileIndex from StateStore; RunIndexPhases times the call with
    /// StateStopwatch.
    /// </summary>
    public void LoadState(int pairIndex)
    {
        StateStore.LoadFolderState(PairStates[pairIndex]);
    }

    public void DeleteEntries(int pairIndex)
    {
        StateStore.DeleteEntries(PairStates[pairIndex]);
    }

    /// <summary>
    /// Counts one decided action and hands it to the scheduler. Every case increments QueuedCount.
    /// All cases except Trash also raise OperationCount and PendingOperations and enqueue. Trash
    /// only parks the request in TrashItems for ProcessTrash. Nothing enqueues a null request and
    /// folder, which still counts as pending. Operations with no case here raise only QueuedCount.
    /// </summary>
    public void QueueTransfer(SyncRequest request, StorageFolder folder, SyncOperation operation, int pairIndex)
    {
        // Interlocked is used because OnQueueItemCompleted changes the same counters from
        // scheduler callbacks.
        Interlocked.Increment(ref QueuedCount);
        switch (operation)
        {
            case SyncOperation.Download:
                Interlocked.Increment(ref OperationCount);
                Interlocked.Increment(ref PendingOperations);
                scheduler.Enqueue(request, folder, operation);
                break;
            case SyncOperation.Doubleload:
                Interlocked.Increment(ref OperationCount);
                Interlocked.Increment(ref PendingOperations);
                scheduler.Enqueue(request, folder, operation);
                break;
            case SyncOperation.Upload:
                Interlocked.Increment(ref OperationCount);
                Interlocked.Increment(ref PendingOperations);
                scheduler.Enqueue(request, folder, operation);
                break;
            case SyncOperation.UploadMarker:
                Interlocked.Increment(ref OperationCount);
                Interlocked.Increment(ref PendingOperations);
                scheduler.Enqueue(request, folder, operation);
                break;
            case SyncOperation.DeleteFromCloud:
                Interlocked.Increment(ref OperationCount);
                Interlocked.Increment(ref PendingOperations);
                scheduler.Enqueue(request, folder, operation);
                break;
            case SyncOperation.DeleteFromLocal:
                Interlocked.Increment(ref OperationCount);
                Interlocked.Increment(ref PendingOperations);
                scheduler.Enqueue(request, folder, operation);
                break;
            case SyncOperation.Trash:
                PairStates[pairIndex].TrashItems.Add(request);
                break;
            case SyncOperation.Nothing:
                Interlocked.Increment(ref OperationCount);
                Interlocked.Increment(ref PendingOperations);
                scheduler.Enqueue(null, null, operation);
                break;
        }
    }

    /// <summary>
    /// Maps a local item's parent folder to its cloud folder. The parent path loses LocalFolder,
    /// Messages.o() becomes Messages.O(), and the result is appended to RemotePrefix.
    /// </summary>
    public StorageFolder ResolveCloudFolder(SyncRequest request, int pairIndex)
    {
        string relativePath = request.GetParentPath().Replace(PairStates[pairIndex].LocalFolder, Messages.P()).Replace(Messages.o(), Messages.O());
        return PairStates[pairIndex].Storage.GetFolder(PairStates[pairIndex].RemotePrefix + relativePath, true);
    }

    /// <summary>
    /// Reads a file's cloud modification time from the response header named by Messages.V(). The
    /// value is parsed with DateTime.Parse under the current culture and converted to UTC. Folders
    /// give DateTime.MinValue, and so does any exception, after it has been logged with both paths.
    /// </summary>
    public DateTime GetRemoteTimestamp(SyncRequest request, int pairIndex)
    {
        string remotePath = PairStates[pairIndex].RemotePrefix + Messages.O() + request.StoragePath.Replace(Messages.o(), Messages.O());
        try
        {
            if (request.IsFile())
            {
                StorageFile file = PairStates[pairIndex].Storage.GetFile(remotePath, true);
                string value = file.Headers[Messages.V()].Value;
                return DateTime.Parse(value).ToUniversalTime();
            }
            return DateTime.MinValue;
        }
        catch (Exception ex)
        {
            Log.ErrorFormat(Messages.v(), remotePath, request.StoragePath, ex);
            return DateTime.MinValue;
        }
    }

    /// <summary>
    /// Maps a cloud item's parent path to a local folder by removing RemotePrefix and appending the
    /// rest to LocalFolder; each call creates a new local StorageClient.
    /// </summary>
    public StorageFolder GetLocalFolder(SyncRequest request, int pairIndex)
    {
        string path = request.GetParentPath().Replace(PairStates[pairIndex].RemotePrefix, Messages.P());
        StorageClient localClient = new SettingsStorageClient(new PhysicalFileSettings());
        return localClient.GetFolder(PairStates[pairIndex].LocalFolder + path, true);
    }

    /// <summary>
    /// Builds the local counterpart of a cloud file so the index can store both sides. A folder is
    /// returned as the cloud request itself. For a file, StoragePath with Messages.O() turned into
    /// Messages.o() is appended to LocalFolder and Messages.o(), and the new StoragePath is made
    /// relative as in ScanLocalItems.
    /// </summary>
    public SyncRequest GetLocalItem(SyncRequest cloudItem, int pairIndex)
    {
        if (!cloudItem.IsFile())
        {
            return cloudItem;
        }
        string localPath = PairStates[pairIndex].LocalFolder + Messages.o() + cloudItem.StoragePath.Replace(Messages.O(), Messages.o());
        StorageClient localClient = new SettingsStorageClient(new PhysicalFileSettings());
        StorageFile file = localClient.GetFile(localPath, true);
        SyncRequest request = new SyncRequest(file, pairIndex);
        request.StoragePath = request.GetFullPath().Replace(PairStates[pairIndex].LocalFolder + Messages.o(), Messages.P());
        return request;
    }

    /// <summary>
    /// Classifies one index entry against LocalItems for upload-only rounds. An entry absent
    /// locally gives Delete. A local folder gives Nothing. A local file gives Upload only when its
    /// modified second is later than the indexed one. Found entries are marked Skipped, and
    /// Revision is set to the matching position in LocalItems.
    /// </summary>
    public SyncOperation ResolveIndexedAction(FolderState.Entry entry, int pairIndex)
    {
        SyncOperation result = SyncOperation.Nothing;
        bool localIsNewer = false;
        int foundLocal = 0;
        // Messages.O() is turned into Messages.o() so that the entry path matches the form of
        // local StoragePath values.
        string localPath = entry.Path.Replace(Messages.O(), Messages.o());
        for (int j = 0; j < PairStates[pairIndex].LocalItems.Count; j++)
        {
            if (localPath == PairStates[pairIndex].LocalItems[j].StoragePath)
            {
                if (PairStates[pairIndex].LocalItems[j].IsFolder())
                {
                    entry.Action = FolderState.EntryState.Skipped;
                    foundLocal = 2;
                    entry.Revision = j;
                    break;
                }
                entry.Action = FolderState.EntryState.Skipped;
                foundLocal = 1;
                // Dividing by TicksPerSecond drops the fraction. Stamps 12:00:05.2 and 12:00:05.9
                // give the same count, so only a later whole second makes the local file newer.
                long indexedSeconds = entry.ModifiedUtc.Ticks / TimeSpan.TicksPerSecond;
                long localSeconds = PairStates[pairIndex].LocalItems[j].GetModifiedTime().Ticks / TimeSpan.TicksPerSecond;
                localIsNewer = (indexedSeconds < localSeconds);
                entry.Revision = j;
                break;
            }
        }
        // foundLocal 2 (a folder) and a file that is not newer both leave Nothing.
        switch (foundLocal)
        {
            case 0:
                result = SyncOperation.Delete;
                break;
            case 1:
                if (localIsNewer)
                {
                    result = SyncOperation.Upload;
                }
                break;
        }
        return result;
    }

    /// <summary>
    /// Classifies one local item against the index for upload-only rounds. An item absent from the
    /// index gives Upload, file or folder alike. An indexed folder gives Nothing. An indexed file
    /// uploads only when its modified second is later. StoragePath is compared with entry Path as
    /// stored, with no Replace applied.
    /// </summary>
    public SyncOperation DecideCloudUpload(SyncRequest request, int pairIndex)
    {
        SyncOperation result = SyncOperation.Nothing;
        bool localIsNewer = false;
        int foundIndexed = 0;
        string storagePath = request.StoragePath;
        for (int j = 0; j < PairStates[pairIndex].FileIndex.Entries.Count; j++)
        {
            if (storagePath == PairStates[pairIndex].FileIndex.Entries[j].Path)
            {
                if (request.IsFolder())
                {
                    foundIndexed = 2;
                    break;
                }
                foundIndexed = 1;
                long localSeconds = request.GetModifiedTime().Ticks / TimeSpan.TicksPerSecond;
                long indexedSeconds = PairStates[pairIndex].FileIndex.Entries[j].ModifiedUtc.Ticks / TimeSpan.TicksPerSecond;
                localIsNewer = (localSeconds > indexedSeconds);
                break;
            }
        }
        switch (foundIndexed)
        {
            case 0:
                result = SyncOperation.Upload;
                break;
            case 1:
                if (localIsNewer)
                {
                    result = SyncOperation.Upload;
                }
                break;
        }
        return result;
    }

    /// <summary>
    /// Classifies one cloud item by key = foundLocal * 2 + foundIndexed. 0, new in the cloud, gives
    /// Download. 1, indexed but absent locally, gives Delete unless the cloud copy changed. 2 and
    /// 4, present on both sides but not indexed, give Update, which only records the pair. 3, a
    /// file on both sides and indexed, downloads if the cloud copy changed. 5, an indexed folder on
    /// both sides, gives Nothing.
    /// </summary>
    public SyncOperation DecideSyncAction(SyncRequest request, int pairIndex)
    {
        SyncOperation result = SyncOperation.Nothing;
        bool cloudIsNewer = false;
        int foundLocal = 0;
        int foundIndexed = 0;
        // Cloud StoragePath uses Messages.O(); turning it into Messages.o() lets it match local
        // StoragePath values and index paths.
        string localPath = request.StoragePath.Replace(Messages.O(), Messages.o());
        ComparisonStopwatch.Start();
        for (int j = 0; j < PairStates[pairIndex].LocalItems.Count; j++)
        {
            if (localPath == PairStates[pairIndex].LocalItems[j].StoragePath)
            {
                // foundLocal records whether the cloud request is a folder, not what kind the
                // local item is.
                if (request.IsFolder())
                {
                    foundLocal = 2;
                }
                else
                {
                    foundLocal = 1;
                }
                break;
            }
        }
        for (int k = 0; k < PairStates[pairIndex].FileIndex.Entries.Count; k++)
        {
            if (localPath == PairStates[pairIndex].FileIndex.Entries[k].Path)
            {
                foundIndexed = 1;
                // Folders and OnlyUpload pairs leave cloudIsNewer false; ExecuteSyncCycle calls
                // ApplyCloudChanges only for pairs that are not OnlyUpload.
                if (!request.IsFolder() && PairStates[pairIndex].PairAction != SyncOperation.OnlyUpload)
                {
                    // With local priority, the item's original modified time is compared with the
                    // indexed ModifiedUtc; otherwise the server's LastModified in UTC is compared
                    // with ServerModifiedUtc. Example: a server second count of 1000 against an
                    // indexed 990 sets cloudIsNewer.
                    if (SyncPriority == DateProirity.local)
                    {
                        long cloudSeconds = request.GetOriginalModifiedTime().Ticks / TimeSpan.TicksPerSecond;
                        long indexedSeconds = PairStates[pairIndex].FileIndex.Entries[k].ModifiedUtc.Ticks / TimeSpan.TicksPerSecond;
                        cloudIsNewer = (cloudSeconds > indexedSeconds);
                    }
                    else
                    {
                        long serverSeconds = request.GetItem().LastModified.ToUniversalTime().Ticks / TimeSpan.TicksPerSecond;
                        long indexedServerSeconds = PairStates[pairIndex].FileIndex.Entries[k].ServerModifiedUtc.Ticks / TimeSpan.TicksPerSecond;
                        cloudIsNewer = (serverSeconds > indexedServerSeconds);
                    }
                    break;
                }
                break;
            }
        }
        // Example: a cloud file found locally and in the index gives 1 << 1 | 1 = 3, so it
        // downloads only when cloudIsNewer is true.
        switch (foundLocal << 1 | foundIndexed)
        {
            case 0:
                result = SyncOperation.Download;
                break;
            case 1:
                if (!cloudIsNewer)
                {
                    result = SyncOperation.Delete;
                }
                else
                {
                    // Deleted here but changed in the cloud since: the cloud's version comes back.
                    result = SyncOperation.Download;
                }
                break;
            case 2:
                result = SyncOperation.Update;
                break;
            case 3:
                if (cloudIsNewer)
                {
                    result = SyncOperation.Download;
                }
                break;
            case 4:
                result = SyncOperation.Update;
                break;
            default:
                result = SyncOperation.Nothing;
                break;
        }
        ComparisonStopwatch.Stop();
        return result;
    }

    /// <summary>
    /// Classifies one local item against the index and the CloudItems listing made by
    /// ApplyCloudChanges. The key is foundIndexed * 2 | foundCloud, where foundCloud is 1 for a
    /// file and 4 for a folder found in the cloud. 0, new locally, gives Upload. 2, indexed but
    /// gone from the cloud, gives Upload if edited locally since and Delete otherwise. 3 uploads
    /// when edited locally. 4 gives Update. 6 gives Nothing.
    /// </summary>
    public SyncOperation DecideBothSidesAction(SyncRequest request, int pairIndex)
    {
        SyncOperation result = SyncOperation.Nothing;
        int foundIndexed = 0;
        int foundCloud = 0;
        bool localIsNewer = false;
        bool uploadNeeded = false;
        string path = request.StoragePath;
        ComparisonStopwatch.Start();
        for (int j = 0; j < PairStates[pairIndex].FileIndex.Entries.Count; j++)
        {
            if (path == PairStates[pairIndex].FileIndex.Entries[j].Path)
            {
                foundIndexed = 1;
                // The entry is marked Skipped whenever the local item is found in the index,
                // whether it is a folder or a file.
                PairStates[pairIndex].FileIndex.Entries[j].Action = FolderState.EntryState.Skipped;
                if (!request.IsFolder())
                {
                    long localSeconds = request.GetModifiedTime().Ticks / TimeSpan.TicksPerSecond;
                    long indexedSeconds = PairStates[pairIndex].FileIndex.Entries[j].ModifiedUtc.Ticks / TimeSpan.TicksPerSecond;
                    localIsNewer = (localSeconds > indexedSeconds);
                }
                break;
            }
        }
        // The path is converted to cloud form only after the index search, because index paths are
        // matched against the raw local path and cloud StoragePath values use Messages.O().
        path = path.Replace(Messages.o(), Messages.O());
        for (int k = 0; k < PairStates[pairIndex].CloudItems.Count; k++)
        {
            if (path == PairStates[pairIndex].CloudItems[k].StoragePath)
            {
                if (request.IsFolder())
                {
                    foundCloud = 4;
                    break;
                }
                foundCloud = 1;
                // uploadNeeded requires an index match and a newer local file in addition to the
                // cloud match.
                if (foundIndexed == 1 && localIsNewer)
                {
                    uploadNeeded = true;
                    break;
                }
                break;
            }
        }
        switch (foundIndexed << 1 | foundCloud)
        {
            case 0:
                result = SyncOperation.Upload;
                break;
            case 2:
                // Example: an entry indexed at second 500 whose local file is now at 520 and which
                // is absent from the cloud gives Upload, so the local edit outlives the cloud
                // deletion. With the local file still at 500 it gives Delete, which
                // ReconcileLocalItems turns into a Trash entry.
                if (localIsNewer)
                {
                    result = SyncOperation.Upload;
                }
                else
                {
                    result = SyncOperation.Delete;
                }
                break;
            case 1:
                if (uploadNeeded)
                {
                    result = SyncOperation.Upload;
                }
                break;
            case 3:
                if (uploadNeeded)
                {
                    result = SyncOperation.Upload;
                }
                break;
            case 4:
                result = SyncOperation.Update;
                break;
            default:
                result = SyncOperation.Nothing;
                break;
        }
        ComparisonStopwatch.Stop();
        return result;
    }

    /// <summary>
    /// Chooses how much of a pair to sync by comparing the cloud marker stamp with the timestamp
    /// stored for the pair, then folding in HasLocalChanges. Cloud newer with no local change gives
    /// OnlyDownload, and cloud newer with local changes gives Both. Cloud equal or older gives
    /// OnlyUpload when something changed locally and Nothing otherwise. HasLocalChanges also
    /// reloads FileIndex and LocalItems for the later phases.
    /// </summary>
    public SyncOperation DecidePairDirection(int pairIndex)
    {
        SyncOperation result = SyncOperation.Nothing;
        PairStates[pairIndex].CloudCheckNeeded = YesNo.yes;
        try
        {
            StorageClient storage = PairStates[pairIndex].Storage;
            string[] parts = new string[5];
            parts[0] = PairStates[pairIndex].BucketName;
            parts[1] = Messages.O();
            parts[2] = PairStates[pairIndex].SystemFolder;
            parts[3] = Messages.W();
            parts[4] = PairStates[pairIndex].CloudFolder;
            // The marker path is BucketName, Messages.O(), SystemFolder, Messages.W() and
            // CloudFolder. That is the GetPairRoot folder followed by CloudFolder, which is where
            // ProbeRemoteTime enqueues its probe.
            StorageFile file = storage.GetFile(string.Concat(parts), true);
            PairStates[pairIndex].LastCloudTime = file.GetStamp();
            if (PairStates[pairIndex].LastCloudTime == DateTime.MinValue)
            {
                PairStates[pairIndex].LastCloudTime = DateTime.MaxValue;
            }
        }
        catch
        {
            Log.ErrorFormat(Messages.w(), PairStates[pairIndex].StateKey, StringCodec.DecodeBase64(PairStates[pairIndex].CloudFolder));
            PairStates[pairIndex].LastCloudTime = DateTime.MinValue;
        }
        // Both placeholder values switch CloudCheckNeeded off: MinValue marks a failed read, and
        // MaxValue marks that GetStamp returned MinValue.
        if (PairStates[pairIndex].LastCloudTime == DateTime.MinValue || PairStates[pairIndex].LastCloudTime == DateTime.MaxValue)
        {
            PairStates[pairIndex].CloudCheckNeeded = YesNo.no;
        }
        DateTime lastSyncTime;
        try
        {
            // If either StateStore call throws, the last sync time falls back to
            // DateTime.MinValue.
            StateStore.ClearDateRange();
            lastSyncTime = StateStore.GetTimestamp(PairStates[pairIndex].StateKey);
        }
        catch
        {
            Log.ErrorFormat(Messages.X(), PairStates[pairIndex].StateKey, PairStates[pairIndex].LocalFolder);
            lastSyncTime = DateTime.MinValue;
        }
        // Example: a cloud stamp of MaxValue beats any stored time and gives OnlyDownload. A
        // failed read, MinValue, against a stored MinValue is equal and gives OnlyUpload, which
        // becomes Nothing if nothing changed locally.
        if (PairStates[pairIndex].LastCloudTime > lastSyncTime)
        {
            result = SyncOperation.OnlyDownload;
        }
        if (PairStates[pairIndex].LastCloudTime == lastSyncTime)
        {
            Log.InfoFormat(Messages.x(), pairIndex, StringCodec.DecodeBase64(PairStates[pairIndex].CloudFolder));
            result = SyncOperation.OnlyUpload;
        }
        // Called on every path, so the state reload and local scan happen even when the cloud is
        // newer.
        bool localChanged = HasLocalChanges(pairIndex);
        if (localChanged && result != SyncOperation.OnlyDownload)
        {
            result = SyncOperation.OnlyUpload;
        }
        if (localChanged && result == SyncOperation.OnlyDownload)
        {
            result = SyncOperation.Both;
        }
        if (!localChanged && result == SyncOperation.OnlyUpload)
        {
            result = SyncOperation.Nothing;
        }
        return result;
    }

    /// <summary>
    /// Reloads FileIndex and rescans LocalItems, without scanning the cloud, and reports whether
    /// the local tree differs from the index. A difference is a different item count, a file whose
    /// modified second differs from its entry, or fewer path matches than items. Folders match on
    /// path alone.
    /// </summary>
    private bool HasLocalChanges(int pairIndex)
    {
        bool changed = false;
        Log.InfoFormat(Messages.Y(), pairIndex, StringCodec.DecodeBase64(PairStates[pairIndex].CloudFolder));
        RunIndexPhases(true, true, false, false, pairIndex);
        int unchangedCount = 0;
        // Example: 4 local items against 5 index entries counts as a change without any timestamp
        // check.
        if (PairStates[pairIndex].LocalItems.Count != PairStates[pairIndex].FileIndex.Entries.Count)
        {
            changed = true;
        }
        int count = PairStates[pairIndex].LocalItems.Count;
        if (!changed)
        {
            // Both loops use the LocalItems count, which equals the index count once the check
            // above has passed. A matching file with the same second adds to unchangedCount and
            // scanning goes on; a differing one ends both loops.
            for (int i = 0; i < count; i++)
            {
                for (int j = 0; j < count; j++)
                {
                    if (PairStates[pairIndex].LocalItems[i].StoragePath == PairStates[pairIndex].FileIndex.Entries[j].Path)
                    {
                        if (PairStates[pairIndex].LocalItems[i].IsFile())
                        {
                            long localSeconds = PairStates[pairIndex].LocalItems[i].GetModifiedTime().Ticks / TimeSpan.TicksPerSecond;
                            long indexedSeconds = PairStates[pairIndex].FileIndex.Entries[j].ModifiedUtc.Ticks / TimeSpan.TicksPerSecond;
                            if (localSeconds == indexedSeconds)
                            {
                                unchangedCount++;
                                continue;
                            }
                            changed = true;
                            break;
                        }
                        unchangedCount++;
                    }
                }
                if (changed)
                {
                    break;
                }
            }
        }
        // Example: 3 items and 3 entries where one local path has no matching entry leave
        // unchangedCount at 2, so changed becomes true.
        if (!changed && unchangedCount != count)
        {
            changed = true;
        }
        if (changed)
        {
            Log.InfoFormat(Messages.y(), pairIndex, StringCodec.DecodeBase64(PairStates[pairIndex].CloudFolder));
        }
        else
        {
            Log.InfoFormat(Messages.Z(), pairIndex, StringCodec.DecodeBase64(PairStates[pairIndex].CloudFolder));
        }
        return changed;
    }

    /// <summary>
    /// Folder built from BucketName, Messages.O(), SystemFolder and Messages.W();
    /// DecidePairDirection reads the marker named by CloudFolder inside it.
    /// </summary>
    public StorageFolder GetPairRoot(int pairIndex)
    {
        return PairStates[pairIndex].Storage.GetFolder(PairStates[pairIndex].BucketName + Messages.O() + PairStates[pairIndex].SystemFolder + Messages.W(), true);
    }

    /// <summary>
    /// Creates an empty temp file named FolderHash, in the folder named by the user environment
    /// variable Messages.z() or else in the system temp path. It enqueues the file under
    /// GetPairRoot with StoragePath CloudFolder and the given operation, then deletes the local
    /// file. Returns the file's modified time as read through SyncRequest. PendingOperations is
    /// raised, but OperationCount and QueuedCount are not.
    /// </summary>
    public DateTime ProbeRemoteTime(SyncOperation operation, int pairIndex)
    {
        string tempFolder = Environment.GetEnvironmentVariable(Messages.z(), EnvironmentVariableTarget.User) ?? Path.GetTempPath();
        string tempPath = tempFolder + Messages.o() + PairStates[pairIndex].FolderHash;
        FileInfo fileInfo = new FileInfo(tempPath);
        // FileInfo.Create makes the file or empties an existing one, and Close releases the handle
        // at once.
        fileInfo.Create().Close();
        StorageClient localClient = new SettingsStorageClient(new PhysicalFileSettings());
        StorageFile file = localClient.GetFile(tempPath, true);
        SyncRequest request = new SyncRequest(file, pairIndex);
        request.StoragePath = PairStates[pairIndex].CloudFolder;
        DateTime result = request.GetModifiedTime();
        StorageFolder root = GetPairRoot(pairIndex);
        try
        {
            Interlocked.Increment(ref PendingOperations);
            scheduler.Enqueue(request, root, operation);
        }
        catch (Exception)
        {
            throw;
        }
        fileInfo.Delete();
        return result;
    }

    /// <summary>
    /// Sends the probe in either case and stores the pair's new timestamp. With an operation, the
    /// stored time is the probe's local modified time. With Nothing, the probe goes in as a Nothing
    /// item and LastCloudTime is stored, so the next DecidePairDirection sees equal stamps unless
    /// the marker changes.
    /// </summary>
    public void RecordPairResult(SyncOperation operation, int pairIndex)
    {
        if (operation != SyncOperation.Nothing)
        {
            DateTime probeTime = ProbeRemoteTime(operation, pairIndex);
            StateStore.SaveTimestamp(PairStates[pairIndex].StateKey, probeTime);
        }
        else
        {
            ProbeRemoteTime(operation, pairIndex);
            StateStore.SaveTimestamp(PairStates[pairIndex].StateKey, PairStates[pairIndex].LastCloudTime);
        }
    }

    /// <summary>
    /// Runs the selected steps in a fixed order (state, local scan, cloud scan, trash clear), each
    /// timed by its stopwatch. HasLocalChanges uses the first two and ApplyCloudChanges the last
    /// two.
    /// </summary>
    public void RunIndexPhases(bool loadState, bool scanLocal, bool scanCloud, bool clearTrash, int pairIndex)
    {
        if (loadState)
        {
            StateStopwatch.Start();
            LoadState(pairIndex);
            StateStopwatch.Stop();
        }
        if (scanLocal)
        {
            LocalScanStopwatch.Start();
            RefreshLocalItems(pairIndex);
            LocalScanStopwatch.Stop();
        }
        if (scanCloud)
        {
            RemoteScanStopwatch.Start();
            RefreshCloudItems(pairIndex);
            RemoteScanStopwatch.Stop();
        }
        if (clearTrash)
        {
            ClearTrashItems(pairIndex);
        }
    }

    /// <summary>
    /// Handles an upload-only round in two passes. Index entries with no local item are deleted
    /// from the cloud. Then local items that are new, or newer than the index, are uploaded to the
    /// folder ResolveCloudFolder maps them to. An Upload result from the first pass is not acted
    /// on, because the second pass reaches the same files.
    /// </summary>
    public void PushLocalChanges(int pairIndex)
    {
        for (int i = 0; i < PairStates[pairIndex].FileIndex.Entries.Count; i++)
        {
            SyncOperation action = ResolveIndexedAction(PairStates[pairIndex].FileIndex.Entries[i], pairIndex);
            switch (action)
            {
                case SyncOperation.Nothing:
                    break;
                case SyncOperation.Delete:
                    {
                        SyncRequest request2 = CreateRequestFromEntry(PairStates[pairIndex].FileIndex.Entries[i], pairIndex);
                        QueueTransfer(request2, null, SyncOperation.DeleteFromCloud, pairIndex);
                        break;
                    }
            }
        }
        for (int j = 0; j < PairStates[pairIndex].LocalItems.Count; j++)
        {
            SyncOperation action = DecideCloudUpload(PairStates[pairIndex].LocalItems[j], pairIndex);
            switch (action)
            {
                case SyncOperation.Nothing:
                    break;
                case SyncOperation.Upload:
                    {
                        SyncRequest request3 = PairStates[pairIndex].LocalItems[j];
                        StorageFolder folder = ResolveCloudFolder(request3, pairIndex);
                        QueueTransfer(request3, folder, SyncOperation.Upload, pairIndex);
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Rebuilds a cloud-side request from an index entry so that it can be deleted. An Etag equal
    /// to Messages.O() makes it a folder, and anything else makes it a file. StoragePath keeps the
    /// Messages.O() form.
    /// </summary>
    private SyncRequest CreateRequestFromEntry(FolderState.Entry entry, int pairIndex)
    {
        string storagePath = entry.Path.Replace(Messages.o(), Messages.O());
        string path = PairStates[pairIndex].RemotePrefix + Messages.O() + storagePath;
        SyncRequest request;
        if (entry.Etag == Messages.O())
        {
            StorageFolder folder = PairStates[pairIndex].Storage.GetFolder(path, true);
            request = new SyncRequest(folder, pairIndex);
        }
        else
        {
            StorageFile file = PairStates[pairIndex].Storage.GetFile(path, true);
            request = new SyncRequest(file, pairIndex);
        }
        request.StoragePath = storagePath;
        return request;
    }

    /// <summary>
    /// First phase of OnlyDownload and Both rounds: scans the cloud, clears TrashItems and acts on
    /// each cloud item. Downloads go to the folder GetLocalFolder maps. Delete removes the cloud
    /// copy of an indexed item that is gone locally. Update writes an index record for the local
    /// and cloud pair without any transfer. Upload and UploadMarker results are ignored here.
    /// </summary>
    public void ApplyCloudChanges(int pairIndex)
    {
        Log.InfoFormat(Messages.aA(), pairIndex, StringCodec.DecodeBase64(PairStates[pairIndex].CloudFolder));
        // The state load and local scan are skipped because HasLocalChanges has just done both.
        RunIndexPhases(false, false, true, true, pairIndex);
        for (int i = 0; i < PairStates[pairIndex].CloudItems.Count; i++)
        {
            SyncOperation action = DecideSyncAction(PairStates[pairIndex].CloudItems[i], pairIndex);
            switch (action)
            {
                case SyncOperation.Nothing:
                    break;
                case SyncOperation.Upload:
                    break;
                case SyncOperation.UploadMarker:
                    break;
                case SyncOperation.Download:
                    {
                        SyncRequest request = PairStates[pairIndex].CloudItems[i];
                        StorageFolder folder = GetLocalFolder(request, pairIndex);
                        QueueTransfer(request, folder, SyncOperation.Download, pairIndex);
                        break;
                    }
                case SyncOperation.Delete:
                    {
                        SyncRequest request2 = PairStates[pairIndex].CloudItems[i];
                        QueueTransfer(request2, null, SyncOperation.DeleteFromCloud, pairIndex);
                        break;
                    }
                case SyncOperation.Update:
                    {
                        SyncRequest request3 = PairStates[pairIndex].CloudItems[i];
                        SyncRequest request4 = GetLocalItem(request3, pairIndex);
                        // The index record takes the local side from GetLocalItem and the cloud
                        // side from the listing.
                        StateStore.SaveRecord(request4, request3, PairStates[pairIndex].StateKey);
                        break;
                    }
                case SyncOperation.Doubleload:
                    {
                        SyncRequest request = PairStates[pairIndex].CloudItems[i];
                        StorageFolder folder = GetLocalFolder(request, pairIndex);
                        QueueTransfer(request, folder, SyncOperation.Doubleload, pairIndex);
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Second phase: compares each local item with the index and with the cloud listing from
    /// ApplyCloudChanges. Uploads go to the folder ResolveCloudFolder maps. Delete is deferred as a
    /// Trash entry for ProcessTrash. Update records the item with the cloud header time from
    /// GetRemoteTimestamp.
    /// </summary>
    public void ReconcileLocalItems(int pairIndex)
    {
        for (int i = 0; i < PairStates[pairIndex].LocalItems.Count; i++)
        {
            SyncOperation action = DecideBothSidesAction(PairStates[pairIndex].LocalItems[i], pairIndex);
            switch (action)
            {
                case SyncOperation.Nothing:
                    break;
                case SyncOperation.Upload:
                    {
                        SyncRequest request = PairStates[pairIndex].LocalItems[i];
                        StorageFolder folder = ResolveCloudFolder(request, pairIndex);
                        QueueTransfer(request, folder, SyncOperation.Upload, pairIndex);
                        break;
                    }
                case SyncOperation.Delete:
                    {
                        SyncRequest request2 = PairStates[pairIndex].LocalItems[i];
                        QueueTransfer(request2, null, SyncOperation.Trash, pairIndex);
                        break;
                    }
                case SyncOperation.Update:
                    {
                        SyncRequest request3 = PairStates[pairIndex].LocalItems[i];
                        // A folder or a failed header read gives DateTime.MinValue, and that value
                        // is what gets stored.
                        DateTime remoteTime = GetRemoteTimestamp(request3, pairIndex);
                        StateStore.SaveRecordAt(request3, remoteTime, PairStates[pairIndex].StateKey);
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Third phase: drops trash entries that lie inside a later trash entry, queues DeleteFromLocal
    /// for the rest, and for dropped entries only deletes their index record. Example: an entry "a"
    /// + Messages.o() + "b" followed by an entry "a" drops the first one, because its path starts
    /// with "a" and Messages.o(); only "a" is queued.
    /// </summary>
    public void ProcessTrash(int pairIndex)
    {
        int count = PairStates[pairIndex].TrashItems.Count;
        for (int i = 0; i < count; i++)
        {
            for (int j = i + 1; j < count; j++)
            {
                // Only entries after i are checked, so a child is dropped only when its parent
                // comes later in the list.
                if (PairStates[pairIndex].TrashItems[i].StoragePath.StartsWith(PairStates[pairIndex].TrashItems[j].StoragePath + Messages.o()))
                {
                    PairStates[pairIndex].TrashItems[i].IsIncluded = false;
                    break;
                }
            }
        }
        for (int k = 0; k < count; k++)
        {
            if (PairStates[pairIndex].TrashItems[k].IsIncluded)
            {
                QueueTransfer(PairStates[pairIndex].TrashItems[k], null, SyncOperation.DeleteFromLocal, pairIndex);
            }
            else
            {
                StateStore.DeleteRecord(PairStates[pairIndex].TrashItems[k], PairStates[pairIndex].StateKey);
            }
        }
    }

    /// <summary>
    /// Timer callback. The lock covers only the test and set of IsBusy, so a tick during a long
    /// round returns at once instead of waiting. An unconfigured manager retries configuration, and
    /// a configured one runs a cycle. Cancellation is only logged. Any other exception is logged,
    /// the open transaction is rolled back and the result is reported. IsBusy is cleared in
    /// finally, so a failing round does not block later ticks.
    /// </summary>
    private void OnTimer(object state)
    {
        bool lockTaken = false;
        try
        {
            Monitor.Enter(guard, ref lockTaken);
            if (guard.IsBusy)
            {
                return;
            }
            guard.IsBusy = true;
        }
        finally
        {
            if (lockTaken)
            {
                Monitor.Exit(guard);
            }
        }
        try
        {
            if (IsConfigured == 0)
            {
                StartSync();
            }
            else
            {
                try
                {
                    ExecuteSyncCycle();
                }
                catch (OperationCanceledException)
                {
                    Log.InfoFormat(Messages.aa());
                }
                catch (Exception ex)
                {
                    Log.Error(Messages.P(), ex);
                    // Rollback is attempted only while the transaction still has a connection.
                    if (transaction != null && transaction.Connection != null)
                    {
                        transaction.Rollback();
                    }
                    // ReportSyncResult also sets SyncPhase back to 0, so the next tick can start a
                    // new round after a failure.
                    ReportSyncResult(CompletedCount);
                }
            }
        }
        finally
        {
            bool lockTaken2 = false;
            try
            {
                Monitor.Enter(guard, ref lockTaken2);
                guard.IsBusy = false;
            }
            finally
            {
                if (lockTaken2)
                {
                    Monitor.Exit(guard);
                }
            }
        }
    }

    /// <summary>
    /// Re-reads the global settings and registered accounts and passes them to Configure, which
    /// either rebuilds the pairs or re-arms the retry timer.
    /// </summary>
    public void StartSync()
    {
        Configure(ProductSettings.Instance, ProductSettings.RegisteredAccounts);
    }

    /// <summary>
    /// Flips SyncMode between auto and manual and logs the new mode; the scheduler is left alone.
    /// </summary>
    public ManualAuto ToggleSyncMode()
    {
        if (SyncMode == ManualAuto.auto)
        {
            SyncMode = ManualAuto.manual;
            Log.InfoFormat(Messages.aB());
        }
        else
        {
            SyncMode = ManualAuto.auto;
            Log.InfoFormat(Messages.ab());
        }
        return SyncMode;
    }

    /// <summary>
    /// Going from auto to manual ends a round in phase 2 or 3 that has queued work: the queued
    /// count and phase are reset and the scheduler is restarted. A result is then reported with
    /// CompletedCount 0, which is SyncSkipped. The other branch stops a running scheduler, logs,
    /// and returns auto.
    /// </summary>
    public ManualAuto ToggleManualMode()
    {
        ManualAuto result;
        if (SyncMode == ManualAuto.auto)
        {
            SyncMode = ManualAuto.manual;
            result = ManualAuto.manual;
            if ((SyncPhase == 2 || SyncPhase == 3) && QueuedCount > 0)
            {
                QueuedCount = 0;
                SyncPhase = 0;
                scheduler.Restart();
            }
            Log.InfoFormat(Messages.aC());
            CompletedCount = 0;
            ReportSyncResult(CompletedCount);
        }
        else
        {
            if (scheduler.IsRunning())
            {
                scheduler.Stop();
            }
            Log.InfoFormat(Messages.ab());
            result = ManualAuto.auto;
        }
        return result;
    }

    /// <summary>
    /// One sync round, started only from SyncPhase 0. In manual mode it only re-applies settings
    /// when paused. In auto mode it sets phase 1, resets the round counts and walks the active
    /// range. For each active pair it picks a direction, opens a StateStore transaction, runs the
    /// download phases or PushLocalChanges, commits, and records the pair's timestamp. The last
    /// active pair moves the phase to 2 or 3 for OnCommandStatusChanged.
    /// </summary>
    public void ExecuteSyncCycle()
    {
        if (SyncPhase == 0)
        {
            // Manual mode runs no transfers; a paused manager only reloads its pairs.
            if (SyncMode == ManualAuto.manual)
            {
                if (IsSyncPaused())
                {
                    ApplySettings(ProductSettings.Instance, ProductSettings.RegisteredAccounts);
                }
            }
            else
            {
                SyncPhase = 1;
                if (IsSyncPaused())
                {
                    ApplySettings(ProductSettings.Instance, ProductSettings.RegisteredAccounts);
                }
                // Round-wide counts are reset before the first pair; the per-kind totals are reset
                // in ResetCounters.
                CompletedCount = 0;
                QueuedCount = 0;
                SummaryPending = false;
                for (int i = ActivePairIndex; i <= LastActivePair; i++)
                {
                    if (PairStates[i].IsActive)
                    {
                        // Start-of-round work happens on the first active pair only: the started
                        // event, the counter reset and the header log.
                        if (i == ActivePairIndex)
                        {
                            RaiseSyncStarted();
                            ResetCounters();
                            Log.InfoFormat(Messages.P());
                            Log.InfoFormat(Messages.ac(), DateTime.Now.ToString());
                            Log.InfoFormat(Messages.P());
                        }
                        Log.InfoFormat(Messages.aD(), i, StringCodec.DecodeBase64(PairStates[i].CloudFolder));
                        PairStates[i].PairAction = DecidePairDirection(i);
                        Log.InfoFormat(Messages.ad(), i, StringCodec.DecodeBase64(PairStates[i].CloudFolder), PairStates[i].PairAction.ToString());
                        // A pair with Nothing gets no transfers, but its timestamp is still
                        // recorded below.
                        if (PairStates[i].PairAction != SyncOperation.Nothing)
                        {
                            ComparisonStopwatch.Reset();
                            SyncStopwatch.Reset();
                            SyncStopwatch.Start();
                            // The pending count restarts for each pair with work, and the
                            // transfers and probe queued afterwards raise it again.
                            PendingOperations = 0;
                            transaction = StateStore.BeginTransaction();
                            // Both and OnlyDownload take this branch. The order matters:
                            // ReconcileLocalItems compares against the listing ApplyCloudChanges
                            // just made, and ProcessTrash consumes the TrashItems that
                            // ReconcileLocalItems filled.
                            if (PairStates[i].PairAction != SyncOperation.OnlyUpload)
                            {
                                Log.InfoFormat(Messages.aE(), i, StringCodec.DecodeBase64(PairStates[i].CloudFolder));
                                ApplyCloudChanges(i);
                                Log.InfoFormat(Messages.ae(), i, StringCodec.DecodeBase64(PairStates[i].CloudFolder));
                                ReconcileLocalItems(i);
                                Log.InfoFormat(Messages.aF(), i, StringCodec.DecodeBase64(PairStates[i].CloudFolder));
                                ProcessTrash(i);
                            }
                            else
                            {
                                Log.InfoFormat(Messages.af(), i, StringCodec.DecodeBase64(PairStates[i].CloudFolder));
                                PushLocalChanges(i);
                            }
                            // Committed once all three phases or PushLocalChanges have queued
                            // their work.
                            StateStore.CommitTransaction(transaction);
                            SyncStopwatch.Stop();
                            if (i == LastActivePair)
                            {
                                Log.InfoFormat(Messages.aG());
                                // Phase 2 with SummaryPending set lets OnCommandStatusChanged
                                // report the totals once PendingOperations reaches 0.
                                SyncPhase = 2;
                                SummaryPending = true;
                            }
                            // An UploadMarker probe is sent unless the pair was download-only with
                            // a readable cloud stamp. In that case the stored time becomes the
                            // cloud stamp.
                            if (PairStates[i].PairAction != SyncOperation.OnlyDownload || PairStates[i].CloudCheckNeeded == YesNo.no)
                            {
                                RecordPairResult(SyncOperation.UploadMarker, i);
                            }
                            else
                            {
                                RecordPairResult(SyncOperation.Nothing, i);
                            }
                        }
                        else
                        {
                            if (i == LastActivePair)
                            {
                                // Phase 3 marks a round whose last pair had nothing to do. The
                                // summary is SyncSkipped unless earlier pairs completed items.
                                SyncPhase = 3;
                                SummaryPending = true;
                            }
                            RecordPairResult(SyncOperation.Nothing, i);
                        }
                    }
                    // Paused during the round: it ends here, also when nothing was queued yet.
                    if (SyncMode == ManualAuto.manual && (QueuedCount > 0 || SyncPhase == 1))
                    {
                        QueuedCount = 0;
                        SyncPhase = 0;
                        scheduler.Restart();
                        Log.InfoFormat(Messages.ag(), i, StringCodec.DecodeBase64(PairStates[i].CloudFolder));
                        CompletedCount = 0;
                        ReportSyncResult(CompletedCount);
                    }
                    // Once manual mode is set during the loop, i jumps to the end, so no further
                    // pair starts in this round.
                    if (SyncMode == ManualAuto.manual)
                    {
                        i = PairStates.Count - 1;
                    }
                }
                // With no active pair the loop body does not run, and the phase returns to 0 at
                // once.
                if (LastActivePair == -1)
                {
                    SyncPhase = 0;
                }
            }
        }
    }

    /// <summary>
    /// Clears the per-kind totals and OperationCount at the start of a round; CompletedCount and
    /// QueuedCount are reset separately in ExecuteSyncCycle.
    /// </summary>
    private void ResetCounters()
    {
        DeletedCloudCount = 0;
        DeletedLocalCount = 0;
        DownloadedCount = 0;
        UploadedCount = 0;
        OperationCount = 0;
    }

    /// <summary>
    /// Runs on every scheduler status change and first clamps a negative pending count to 0. When
    /// nothing is pending and the last pair is done, it reports once. Phase 2, or phase 3 with
    /// completions, logs the upload, download and delete totals; phase 3 with none logs the idle
    /// message. ReportSyncResult sets the phase to 0, so later status changes do not report again.
    /// </summary>
    private void OnCommandStatusChanged(object sender, EventArgs e)
    {
        if (PendingOperations < 0)
        {
            PendingOperations = 0;
        }
        if (PendingOperations == 0 && SummaryPending)
        {
            if (SyncPhase == 2 || (SyncPhase == 3 && CompletedCount > 0))
            {
                QueuedCount = 0;
                Log.InfoFormat(Messages.aH(), UploadedCount.ToString(), DownloadedCount.ToString(), DeletedLocalCount.ToString(), DeletedCloudCount.ToString());
                ReportSyncResult(CompletedCount);
            }
            if (CompletedCount == 0 && SyncPhase == 3)
            {
                QueuedCount = 0;
                Log.Info(Messages.ah());
                ReportSyncResult(CompletedCount);
            }
        }
        completionEvent.Set();
    }

    /// <summary>
    /// Adds a handler without a lock: the combined delegate is built from a snapshot and swapped in
    /// with CompareExchange, retrying while another thread changed the field in between. Every Add
    /// and Remove method below uses the same loop, with Delegate.Combine or Delegate.Remove.
    /// </summary>
    public void AddSyncStarted(EventHandler<EventArgs> handler)
    {
        EventHandler<EventArgs> source;
        EventHandler<EventArgs> eventHandler = this.syncStarted;
        do
        {
            source = eventHandler;
            EventHandler<EventArgs> value = (EventHandler<EventArgs>)Delegate.Combine(source, handler);
            eventHandler = Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.syncStarted, value, source);
        }
        while (eventHandler != source);
    }

    /// <summary>
    /// Removing a handler that was never added leaves the field unchanged.
    /// </summary>
    public void RemoveSyncStarted(EventHandler<EventArgs> handler)
    {
        EventHandler<EventArgs> source;
        EventHandler<EventArgs> eventHandler = this.syncStarted;
        do
        {
            source = eventHandler;
            EventHandler<EventArgs> value = (EventHandler<EventArgs>)Delegate.Remove(source, handler);
            eventHandler = Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.syncStarted, value, source);
        }
        while (eventHandler != source);
    }

    /// <summary>
    /// The field is copied to a local before the null check, so a concurrent removal cannot null it
    /// between the check and the call.
    /// </summary>
    public void RaiseSyncStarted()
    {
        EventHandler<EventArgs> eventHandler = this.syncStarted;
        if (eventHandler != null)
        {
            eventHandler.Invoke(this, new EventArgs());
        }
    }

    public void AddSyncResultReported(EventHandler<TransferProgressEventArgs> handler)
    {
        EventHandler<TransferProgressEventArgs> source;
        EventHandler<TransferProgressEventArgs> eventHandler = this.syncResultReported;
        do
        {
            source = eventHandler;
            EventHandler<TransferProgressEventArgs> value = (EventHandler<TransferProgressEventArgs>)Delegate.Combine(source, handler);
            eventHandler = Interlocked.CompareExchange<EventHandler<TransferProgressEventArgs>>(ref this.syncResultReported, value, source);
        }
        while (eventHandler != source);
    }

    public void RemoveSyncResultReported(EventHandler<TransferProgressEventArgs> handler)
    {
        EventHandler<TransferProgressEventArgs> source;
        EventHandler<TransferProgressEventArgs> eventHandler = this.syncResultReported;
        do
        {
            source = eventHandler;
            EventHandler<TransferProgressEventArgs> value = (EventHandler<TransferProgressEventArgs>)Delegate.Remove(source, handler);
            eventHandler = Interlocked.CompareExchange<EventHandler<TransferProgressEventArgs>>(ref this.syncResultReported, value, source);
        }
        while (eventHandler != source);
    }

    /// <summary>
    /// Sends the round result and sets SyncPhase to 0. When CompletedCount is above 0, the result
    /// is SyncComplete and LastSyncTime is set to now. Otherwise it is SyncSkipped, with a text for
    /// the time since the last completed round, or Messages.P() when there has been none.
    /// </summary>
    public void ReportSyncResult(int completedCount)
    {
        SyncOperation operation;
        string elapsed = Messages.P();
        SyncPhase = 0;
        if (CompletedCount > 0)
        {
            operation = SyncOperation.SyncComplete;
            LastSyncTime = DateTime.Now;
        }
        else
        {
            operation = SyncOperation.SyncSkipped;
            if (LastSyncTime != DateTime.MinValue)
            {
                // The text uses the largest non-zero component, not the total. 2 minutes 5 seconds
                // gives the minutes format with 2, and 1 day 3 hours gives the days format with 1.
                // Under a minute, it is the seconds component followed by Messages.aI().
                TimeSpan timeSpan = DateTime.Now - LastSyncTime;
                elapsed = timeSpan.Seconds + Messages.aI();
                if (timeSpan.Minutes > 0)
                {
                    elapsed = string.Format(Messages.ai(), timeSpan.Minutes);
                }
                if (timeSpan.Hours > 0)
                {
                    elapsed = string.Format(Messages.aJ(), timeSpan.Hours);
                }
                if (timeSpan.Days > 0)
                {
                    elapsed = string.Format(Messages.aj(), timeSpan.Days);
                }
            }
        }
        // The result carries the current per-kind totals and OperationCount, but no item.
        TransferProgress value = new TransferProgress(null, operation, UploadedCount, DownloadedCount, DeletedLocalCount, DeletedCloudCount, OperationCount, elapsed);
        EventHandler<TransferProgressEventArgs> eventHandler = syncResultReported;
        if (eventHandler != null)
        {
            eventHandler.Invoke(this, new TransferProgressEventArgs(value));
        }
    }

    public void AddItemProcessed(EventHandler<TransferProgressEventArgs> handler)
    {
        EventHandler<TransferProgressEventArgs> source;
        EventHandler<TransferProgressEventArgs> eventHandler = this.itemProcessed;
        do
        {
            source = eventHandler;
            EventHandler<TransferProgressEventArgs> value = (EventHandler<TransferProgressEventArgs>)Delegate.Combine(source, handler);
            eventHandler = Interlocked.CompareExchange<EventHandler<TransferProgressEventArgs>>(ref this.itemProcessed, value, source);
        }
        while (eventHandler != source);
    }

    public void RemoveItemProcessed(EventHandler<TransferProgressEventArgs> handler)
    {
        EventHandler<TransferProgressEventArgs> source;
        EventHandler<TransferProgressEventArgs> eventHandler = this.itemProcessed;
        do
        {
            source = eventHandler;
            EventHandler<TransferProgressEventArgs> value = (EventHandler<TransferProgressEventArgs>)Delegate.Remove(source, handler);
            eventHandler = Interlocked.CompareExchange<EventHandler<TransferProgressEventArgs>>(ref this.itemProcessed, value, source);
        }
        while (eventHandler != source);
    }

    /// <summary>
    /// OnQueueItemCompleted calls this for each finished item, whether it succeeded or failed, and
    /// the notice carries the running totals.
    /// </summary>
    public void NotifyItemProcessed(SyncRequest item, SyncOperation operation)
    {
        TransferProgress value = new TransferProgress(item, operation, UploadedCount, DownloadedCount, DeletedLocalCount, DeletedCloudCount, OperationCount, Messages.P());
        EventHandler<TransferProgressEventArgs> eventHandler = itemProcessed;
        if (eventHandler != null)
        {
            eventHandler.Invoke(this, new TransferProgressEventArgs(value));
        }
    }

    public void AddItemStateChanged(EventHandler<TransferProgressEventArgs> handler)
    {
        EventHandler<TransferProgressEventArgs> source;
        EventHandler<TransferProgressEventArgs> eventHandler = this.itemStateChanged;
        do
        {
            source = eventHandler;
            EventHandler<TransferProgressEventArgs> value = (EventHandler<TransferProgressEventArgs>)Delegate.Combine(source, handler);
            eventHandler = Interlocked.CompareExchange<EventHandler<TransferProgressEventArgs>>(ref this.itemStateChanged, value, source);
        }
        while (eventHandler != source);
    }

    public void RemoveItemStateChanged(EventHandler<TransferProgressEventArgs> handler)
    {
        EventHandler<TransferProgressEventArgs> source;
        EventHandler<TransferProgressEventArgs> eventHandler = this.itemStateChanged;
        do
        {
            source = eventHandler;
            EventHandler<TransferProgressEventArgs> value = (EventHandler<TransferProgressEventArgs>)Delegate.Remove(source, handler);
            eventHandler = Interlocked.CompareExchange<EventHandler<TransferProgressEventArgs>>(ref this.itemStateChanged, value, source);
        }
        while (eventHandler != source);
    }

    /// <summary>
    /// Passes one item's scheduler progress, with the same running totals, to itemStateChanged
    /// subscribers.
    /// </summary>
    public void NotifyItemStateChanged(SyncRequest item, SyncOperation operation)
    {
        TransferProgress value = new TransferProgress(item, operation, UploadedCount, DownloadedCount, DeletedLocalCount, DeletedCloudCount, OperationCount, Messages.P());
        EventHandler<TransferProgressEventArgs> eventHandler = itemStateChanged;
        if (eventHandler != null)
        {
            eventHandler.Invoke(this, new TransferProgressEventArgs(value));
        }
    }

    public void AddStatusChanged(EventHandler<EventArgs> handler)
    {
        EventHandler<EventArgs> source;
        EventHandler<EventArgs> eventHandler = this.statusChanged;
        do
        {
            source = eventHandler;
            EventHandler<EventArgs> value = (EventHandler<EventArgs>)Delegate.Combine(source, handler);
            eventHandler = Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.statusChanged, value, source);
        }
        while (eventHandler != source);
    }

    public void RemoveStatusChanged(EventHandler<EventArgs> handler)
    {
        EventHandler<EventArgs> source;
        EventHandler<EventArgs> eventHandler = this.statusChanged;
        do
        {
            source = eventHandler;
            EventHandler<EventArgs> value = (EventHandler<EventArgs>)Delegate.Remove(source, handler);
            eventHandler = Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.statusChanged, value, source);
        }
        while (eventHandler != source);
    }

    public void RaiseStatusChanged(int h, int i)
    {
        EventHandler<EventArgs> eventHandler = statusChanged;
        if (eventHandler != null)
        {
            eventHandler.Invoke(this, new EventArgs());
        }
    }

    /// <summary>
    /// Forwards the scheduler's progress events to NotifyItemStateChanged.
    /// </summary>
    private void OnTransferProgress(object sender, TransferProgressEventArgs e)
    {
        NotifyItemStateChanged(e.GetProgress().Item, e.GetProgress().Operation);
    }

    /// <summary>
    /// Scheduler completion callback: lowers PendingOperations first, then updates the counters and
    /// the index for the item's pair. A Done download records the local and cloud pair, a Done
    /// upload records the item with its cloud header time, and Done deletes remove the record.
    /// Failed items still count in CompletedCount and still raise a processed notice, but leave the
    /// index as it was. Operations without a case here only lower the pending count.
    /// </summary>
    private void OnQueueItemCompleted(object sender, QueueItemEventArgs e)
    {
        Interlocked.Decrement(ref PendingOperations);
        SyncOperation operation = e.GetItem().Operation;
        int pairIndex = e.GetItem().Item.PairIndex;
        switch (operation)
        {
            case SyncOperation.Download:
                {
                    // Counted first and taken back on failure, so for a moment the count includes
                    // failed items.
                    Interlocked.Increment(ref DownloadedCount);
                    Interlocked.Increment(ref CompletedCount);
                    if (e.GetItem().Status == CommandQueue.QueueItemStatus.Done)
                    {
                        SyncRequest request = GetLocalItem(e.GetItem().Item, pairIndex);
                        StateStore.SaveRecord(request, e.GetItem().Item, PairStates[pairIndex].StateKey);
                    }
                    else
                    {
                        Interlocked.Decrement(ref DownloadedCount);
                    }
                    NotifyItemProcessed(e.GetItem().Item, SyncOperation.Downloaded);
                    break;
                }
            case SyncOperation.Doubleload:
                {
                    Interlocked.Increment(ref DownloadedCount);
                    Interlocked.Increment(ref CompletedCount);
                    if (e.GetItem().Status == CommandQueue.QueueItemStatus.Done)
                    {
                        SyncRequest request2 = GetLocalItem(e.GetItem().Item, pairIndex);
                        StateStore.SaveRecord(request2, e.GetItem().Item, PairStates[pairIndex].StateKey);
                    }
                    else
                    {
                        Interlocked.Decrement(ref DownloadedCount);
                    }
                    NotifyItemProcessed(e.GetItem().Item, SyncOperation.Downloaded);
                    break;
                }
            case SyncOperation.Upload:
                {
                    Interlocked.Increment(ref UploadedCount);
                    Interlocked.Increment(ref CompletedCount);
                    if (e.GetItem().Status == CommandQueue.QueueItemStatus.Done)
                    {
                        DateTime remoteTime = GetRemoteTimestamp(e.GetItem().Item, pairIndex);
                        StateStore.SaveRecordAt(e.GetItem().Item, remoteTime, PairStates[pairIndex].StateKey);
                    }
                    else
                    {
                        Interlocked.Decrement(ref UploadedCount);
                    }
                    NotifyItemProcessed(e.GetItem().Item, SyncOperation.Uploaded);
                    break;
                }
            case SyncOperation.DeleteFromCloud:
                {
                    Interlocked.Increment(ref DeletedCloudCount);
                    Interlocked.Increment(ref CompletedCount);
                    if (e.GetItem().Status == CommandQueue.QueueItemStatus.Done)
                    {
                        StateStore.DeleteRecord(e.GetItem().Item, PairStates[pairIndex].StateKey);
                    }
                    else
                    {
                        Interlocked.Decrement(ref DeletedCloudCount);
                    }
                    NotifyItemProcessed(e.GetItem().Item, SyncOperation.DeletedFromCloud);
                    break;
                }
            case SyncOperation.DeleteFromLocal:
                Interlocked.Increment(ref DeletedLocalCount);
                Interlocked.Increment(ref CompletedCount);
                if (e.GetItem().Status == CommandQueue.QueueItemStatus.Done)
                {
                    StateStore.DeleteRecord(e.GetItem().Item, PairStates[pairIndex].StateKey);
                }
                else
                {
                    Interlocked.Decrement(ref DeletedLocalCount);
                }
                NotifyItemProcessed(e.GetItem().Item, SyncOperation.DeletedFromLocal);
                break;
        }
    }

    /// <summary>
    /// Creates a pair's marker object in the cloud using its own CommandScheduler. Returns 2 when
    /// the object at BucketName + Messages.aK() + cloudFolder already exists. Returns 1 after
    /// queuing an UploadMarker of an empty temp file named cloudFolder. Returns 0 when queuing or
    /// the lookup throws, after logging with the decoded folder name.
    /// </summary>
    public static int CreateUploadMarker(string cloudFolder, SolleToAccountSettings account)
    {
        CommandScheduler markerScheduler = new CommandScheduler();
        int result = 1;
        StorageClient storage = StoreFactory.CreateStore(account.Settings);
        string markerPath = account.BucketName + Messages.aK() + cloudFolder;
        string displayPath = account.BucketName + Messages.ak() + StringCodec.DecodeBase64(cloudFolder);
        try
        {
            StorageFile file = storage.GetFile(markerPath, true);
            if (!file.Exists())
            {
                string tempFolder = Environment.GetEnvironmentVariable(Messages.z(), EnvironmentVariableTarget.User) ?? Path.GetTempPath();
                string tempPath = tempFolder + Messages.o() + cloudFolder;
                FileInfo fileInfo = new FileInfo(tempPath);
                fileInfo.Create().Close();
                StorageClient localClient = new SettingsStorageClient(new PhysicalFileSettings());
                StorageFile localFile = localClient.GetFile(tempPath, true);
                SyncRequest request = new SyncRequest(localFile, 0);
                request.StoragePath = cloudFolder;
                request.SetAccessTime(DateTime.Now);
                StorageFolder folder = storage.GetFolder(account.BucketName + Messages.aK(), true);
                try
                {
                    markerScheduler.Enqueue(request, folder, SyncOperation.UploadMarker);
                }
                catch (Exception ex)
                {
                    Log.ErrorFormat(Messages.aL(), displayPath, ex);
                    result = 0;
                }
                // The temp file is deleted after Enqueue returns, whether or not the queuing
                // succeeded.
                fileInfo.Delete();
            }
            else
            {
                result = 2;
            }
        }
        catch (Exception ex)
        {
            Log.ErrorFormat(Messages.al(), displayPath, ex);
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Same flow as CreateUploadMarker but for a folder. It checks BucketName + Messages.ak() +
    /// cloudFolder and, if that is absent, creates a temp directory named cloudFolder and queues it
    /// as an Upload into BucketName + Messages.ak(). Returns 2 if present, 1 when queued and 0 on
    /// failure.
    /// </summary>
    public static int CreateFolderMarker(string cloudFolder, SolleToAccountSettings account)
    {
        CommandScheduler markerScheduler = new CommandScheduler();
        int result = 1;
        StorageClient storage = StoreFactory.CreateStore(account.Settings);
        string markerPath = account.BucketName + Messages.ak() + cloudFolder;
        string displayPath = account.BucketName + Messages.ak() + StringCodec.DecodeBase64(cloudFolder);
        try
        {
            StorageFolder folder = storage.GetFolder(markerPath, true);
            if (!folder.Exists())
            {
                string tempFolder = Environment.GetEnvironmentVariable(Messages.z(), EnvironmentVariableTarget.User) ?? Path.GetTempPath();
                string tempPath = tempFolder + Messages.o() + cloudFolder;
                DirectoryInfo directoryInfo = new DirectoryInfo(tempPath);
                if (!directoryInfo.Exists)
                {
                    // An existing temp directory is reused instead of being created again.
                    directoryInfo.Create();
                }
                StorageClient localClient = new SettingsStorageClient(new PhysicalFileSettings());
                StorageFolder localFolder = localClient.GetFolder(tempPath, false);
                SyncRequest request = new SyncRequest(localFolder, 0);
                request.StoragePath = cloudFolder;
                StorageFolder targetFolder = storage.GetFolder(account.BucketName + Messages.ak(), true);
                try
                {
                    markerScheduler.Enqueue(request, targetFolder, SyncOperation.Upload);
                }
                catch (Exception ex)
                {
                    Log.ErrorFormat(Messages.aM(), displayPath, ex);
                    result = 0;
                }
                // DirectoryInfo.Delete with no argument removes the directory only when it is
                // empty.
                directoryInfo.Delete();
            }
            else
            {
                result = 2;
            }
        }
        catch (Exception ex)
        {
            Log.ErrorFormat(Messages.am(), displayPath, ex);
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Lists one level under BucketName + Messages.aN() and returns the entry names decoded from
    /// Base64, skipping the entry named Messages.an(). Names that do not decode are logged and left
    /// out, so the result can be shorter than the listing.
    /// </summary>
    public static List<string> ListBucketFolders(SolleToAccountSettings account)
    {
        StorageClient storage = StoreFactory.CreateStore(account.Settings);
        List<string> folders = new List<string>();
        StorageFolder root = storage.GetRoot();
        StorageFolder folder = root.GetFolder(account.BucketName + Messages.aN(), true);
        StorageListOptions options = null;
        StorageEntry[] entries = folder.List(Messages.P(), options);
        foreach (StorageEntry entry in entries)
        {
            if (!(entry.Name == Messages.an()))
            {
                try
                {
                    string folderName = StringCodec.DecodeBase64(entry.Name);
                    folders.Add(folderName);
                }
                catch (Exception ex)
                {
                    Log.ErrorFormat(Messages.aO(), entry.Name, ex.Message);
                }
            }
        }
        return folders;
    }
}
