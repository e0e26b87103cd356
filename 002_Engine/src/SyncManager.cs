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

public class SyncManager
{
    public class PairState
    {
        public bool IsActive;
        public YesNo DeleteToTrashOverride;
        public StorageClient Storage;
        public SyncOperation PairAction;
        public YesNo CloudCheckNeeded;
        public DateTime LastCloudTime;
        public string SystemFolder;
        public string ProbeRoot;
        public string StateKey;
        public string FolderHash;
        public string Label;
        public string DisplayName;
        public string LocalFolder;
        public string RemotePrefix;
        public string CloudFolder;
        public List<SyncRequest> LocalItems;
        public List<SyncRequest> CloudItems;
        public FolderState FileIndex;
        public List<SyncRequest> TrashItems;
        public StorageFile LastProbe;
        private AutoResetEvent signal = new AutoResetEvent(false);
        public string BucketName = Messages.P();
    }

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

    private static bool syncPaused = false;

    public static bool DeleteToTrash = false;

    public long MinTimestamp;

    public long MaxTimestamp;

    public int IsConfigured;

    public string StatusMessage;

    public DateTime LastSyncTime;

    public int SyncPhase;

    public int FirstActivePair;

    public int ActivePairIndex;

    public int LastActivePair;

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

    public DateProirity SyncPriority;

    public ManualAuto SyncMode;

    public long SyncPeriod;

    public List<string> CollectedNames;

    public StorageClient ActiveStorage;

    public string ProductName;

    public int OperationCount;

    public int PendingOperations;

    public bool SummaryPending;

    public int CompletedCount;

    public int QueuedCount;

    public int DeletedLocalCount;

    public int DeletedCloudCount;

    public int UploadedCount;

    public int DownloadedCount;

    private CommandScheduler scheduler;

    private AutoResetEvent completionEvent;

    public List<PairState> PairStates;

    public ToggleState SyncSession;

    private SQLiteTransaction transaction;

    private EventHandler<EventArgs> pairsChanged;

    private EventHandler<TransferProgressEventArgs> syncResultReported;

    private EventHandler<TransferProgressEventArgs> itemProcessed;

    private EventHandler<TransferProgressEventArgs> itemStateChanged;

    private EventHandler<EventArgs> statusChanged;

    public static void SetSyncPaused(bool paused)
    {
        syncPaused = paused;
    }

    public bool IsSyncPaused()
    {
        return syncPaused;
    }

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

    public void ApplySettings(ProductSettings settings, Accounts accounts)
    {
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
                    if ((int)settings.PairSettings[k].Settings == 0)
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
            if (StateStore == null)
            {
                StateStore = new MetadataDatabase(this);
            }
            StateStore.ComputeItemHashes(this);
            SetSyncPaused(false);
            SyncTimer.Stop();
            SyncTimer.Start(0L, SyncPeriod);
        }
    }

    public SyncManager(ProductSettings settings, Accounts accounts)
    {
        loadedSettings = new ProductSettings();
        MinTimestamp = DateTime.MinValue.Ticks / 10000000L;
        MaxTimestamp = DateTime.MaxValue.Ticks / 10000000L;
        SyncStopwatch = new Stopwatch();
        ComparisonStopwatch = new Stopwatch();
        LocalScanStopwatch = new Stopwatch();
        RemoteScanStopwatch = new Stopwatch();
        StateStopwatch = new Stopwatch();
        scheduler = new CommandScheduler();
        completionEvent = new AutoResetEvent(false);
        PairStates = new List<PairState>();
        AppContext.GetInstance().GetSettings().AdvancedOptions.ChunkTransparency = false;
        scheduler.AddCommandStatusChanged(new EventHandler<QueueItemEventArgs>(OnQueueItemCompleted));
        scheduler.AddCommandStatusChanged(new EventHandler<EventArgs>(OnCommandStatusChanged));
        scheduler.AddCommandStatusChanged(new EventHandler<TransferProgressEventArgs>(OnTransferProgress));
        ProductSettings.Instance.Saved += new EventHandler<EventArgs>(OnSettingsSaved);
        SyncTimer = new ScheduledTimer(new TimerCallback(OnTimer));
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
                    if ((int)settings.PairSettings[k].Settings == 0)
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
            StateStore = new MetadataDatabase(this);
            SyncSession = new ToggleState();
            SetSyncPaused(false);
            SyncTimer.Stop();
            SyncTimer.Start(0L, SyncPeriod);
        }
    }

    private void OnSettingsSaved(object sender, EventArgs e)
    {
        try
        {
            loadedSettings = ProductSettings.Load(ProductSettings.ProductSettingsFullPath);
            long previousPeriod = SyncPeriod;
            SyncPeriod = loadedSettings.CommonOptions.SyncPeriod;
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

    public void RefreshLocalItems(int h)
    {
        PairStates[h].LocalItems.Clear();
        PairStates[h].LocalItems = ScanLocalItems(h);
    }

    private List<SyncRequest> ScanLocalItems(int h)
    {
        PhysicalFileSettings settings = new PhysicalFileSettings();
        StorageClient localClient = new SettingsStorageClient(settings);
        StorageFolder root = localClient.GetRoot();
        StorageFolder folder = root.GetFolder(PairStates[h].LocalFolder);
        folder.Refresh();
        StorageListOptions options = null;
        List<StorageEntry> entries = folder.ListRecursive(options);
        List<SyncRequest> requests = new List<SyncRequest>();
        foreach (StorageEntry entry in entries)
        {
            requests.Add(new SyncRequest(entry, h));
        }
        for (int i = 0; i < requests.Count; i++)
        {
            requests[i].StoragePath = requests[i].GetFullPath().Replace(PairStates[h].LocalFolder + Messages.o(), Messages.P());
        }
        return requests;
    }

    public void ClearTrashItems(int h)
    {
        PairStates[h].TrashItems.Clear();
    }

    public void RefreshCloudItems(int h)
    {
        PairStates[h].CloudItems.Clear();
        List<StorageEntry> source = ListCloudEntries(h);
        PairStates[h].CloudItems = ToSyncRequests(source, h);
        if (SyncPriority == DateProirity.local)
        {
            CaptureModifiedTimes(PairStates[h].CloudItems);
        }
        TrimCloudPaths(PairStates[h].CloudItems, h);
    }

    private List<StorageEntry> ListCloudEntries(int h)
    {
        StorageFolder root = PairStates[h].Storage.GetRoot();
        StorageFolder folder = root.GetFolder(PairStates[h].RemotePrefix);
        StorageListOptions options = null;
        return folder.ListRecursive(options);
    }

    private List<SyncRequest> ToSyncRequests(List<StorageEntry> h, int i)
    {
        List<SyncRequest> list = new List<SyncRequest>();
        foreach (StorageEntry entry in h)
        {
            list.Add(new SyncRequest(entry, i));
        }
        return list;
    }

    private void CaptureModifiedTimes(List<SyncRequest> h)
    {
        DateTime modifiedTime;
        Parallel.ForEach<SyncRequest>(h, delegate(SyncRequest item)
        {
            modifiedTime = item.GetOriginalModifiedTime();
        });
    }

    private void TrimCloudPaths(List<SyncRequest> h, int i)
    {
        for (int j = 0; j < h.Count; j++)
        {
            h[j].StoragePath = h[j].GetFullPath().Replace(PairStates[i].RemotePrefix + Messages.O(), Messages.P());
        }
    }

    public void SaveState(int h)
    {
        StateStore.LoadFolderState(PairStates[h]);
    }

    public void RestoreState(int h)
    {
        StateStore.DeleteEntries(PairStates[h]);
    }

    public void QueueTransfer(SyncRequest h, StorageFolder i, SyncOperation j, int k)
    {
        Interlocked.Increment(ref QueuedCount);
        switch (j)
        {
            case SyncOperation.Download:
                Interlocked.Increment(ref OperationCount);
                Interlocked.Increment(ref PendingOperations);
                scheduler.Enqueue(h, i, j);
                break;
            case SyncOperation.Doubleload:
                Interlocked.Increment(ref OperationCount);
                Interlocked.Increment(ref PendingOperations);
                scheduler.Enqueue(h, i, j);
                break;
            case SyncOperation.Upload:
                Interlocked.Increment(ref OperationCount);
                Interlocked.Increment(ref PendingOperations);
                scheduler.Enqueue(h, i, j);
                break;
            case SyncOperation.UploadMarker:
                Interlocked.Increment(ref OperationCount);
                Interlocked.Increment(ref PendingOperations);
                scheduler.Enqueue(h, i, j);
                break;
            case SyncOperation.DeleteFromCloud:
                Interlocked.Increment(ref OperationCount);
                Interlocked.Increment(ref PendingOperations);
                scheduler.Enqueue(h, i, j);
                break;
            case SyncOperation.DeleteFromLocal:
                Interlocked.Increment(ref OperationCount);
                Interlocked.Increment(ref PendingOperations);
                scheduler.Enqueue(h, i, j);
                break;
            case SyncOperation.Trash:
                PairStates[k].TrashItems.Add(h);
                break;
            case SyncOperation.Nothing:
                Interlocked.Increment(ref OperationCount);
                Interlocked.Increment(ref PendingOperations);
                scheduler.Enqueue(null, null, j);
                break;
        }
    }

    public StorageFolder ResolveCloudFolder(SyncRequest h, int i)
    {
        string str = h.GetParentPath().Replace(PairStates[i].LocalFolder, Messages.P()).Replace(Messages.o(), Messages.O());
        return PairStates[i].Storage.GetFolder(PairStates[i].RemotePrefix + str, true);
    }

    public DateTime GetRemoteTimestamp(SyncRequest h, int i)
    {
        string text = PairStates[i].RemotePrefix + Messages.O() + h.StoragePath.Replace(Messages.o(), Messages.O());
        try
        {
            if (h.IsFile())
            {
                StorageFile file = PairStates[i].Storage.GetFile(text, true);
                string value = file.Headers[Messages.V()].Value;
                return DateTime.Parse(value).ToUniversalTime();
            }
            return DateTime.MinValue;
        }
        catch (Exception ex)
        {
            Log.ErrorFormat(Messages.v(), text, h.StoragePath, ex);
            return DateTime.MinValue;
        }
    }

    public StorageFolder GetLocalFolder(SyncRequest h, int i)
    {
        string path = h.GetParentPath().Replace(PairStates[i].RemotePrefix, Messages.P());
        StorageClient localClient = new SettingsStorageClient(new PhysicalFileSettings());
        return localClient.GetFolder(PairStates[i].LocalFolder + path, true);
    }

    public SyncRequest RefreshItemFromCloud(SyncRequest h, int i)
    {
        if (!h.IsFile())
        {
            return h;
        }
        string text = PairStates[i].LocalFolder + Messages.o() + h.StoragePath.Replace(Messages.O(), Messages.o());
        StorageClient localClient = new SettingsStorageClient(new PhysicalFileSettings());
        StorageFile file = localClient.GetFile(text, true);
        SyncRequest request = new SyncRequest(file, i);
        request.StoragePath = request.GetFullPath().Replace(PairStates[i].LocalFolder + Messages.o(), Messages.P());
        return request;
    }

    public SyncOperation ResolveIndexedAction(FolderState.Entry h, int i)
    {
        SyncOperation result = SyncOperation.Nothing;
        bool flag = false;
        int num = 0;
        string text = h.Path.Replace(Messages.O(), Messages.o());
        for (int j = 0; j < PairStates[i].LocalItems.Count; j++)
        {
            if (text == PairStates[i].LocalItems[j].StoragePath)
            {
                if (PairStates[i].LocalItems[j].IsFolder())
                {
                    h.Action = FolderState.EntryState.Skipped;
                    num = 2;
                    h.Revision = j;
                    break;
                }
                h.Action = FolderState.EntryState.Skipped;
                num = 1;
                long num2 = h.ModifiedUtc.Ticks / 10000000L;
                long num3 = PairStates[i].LocalItems[j].GetModifiedTime().Ticks / 10000000L;
                flag = (num2 < num3);
                h.Revision = j;
                break;
            }
        }
        switch (num)
        {
            case 0:
                result = SyncOperation.Delete;
                break;
            case 1:
                if (flag)
                {
                    result = SyncOperation.Upload;
                }
                break;
        }
        return result;
    }

    public SyncOperation DecideCloudUpload(SyncRequest h, int i)
    {
        SyncOperation result = SyncOperation.Nothing;
        bool flag = false;
        int num = 0;
        string storagePath = h.StoragePath;
        for (int j = 0; j < PairStates[i].FileIndex.Entries.Count; j++)
        {
            if (storagePath == PairStates[i].FileIndex.Entries[j].Path)
            {
                if (h.IsFolder())
                {
                    num = 2;
                    break;
                }
                num = 1;
                long num2 = h.GetModifiedTime().Ticks / 10000000L;
                long num3 = PairStates[i].FileIndex.Entries[j].ModifiedUtc.Ticks / 10000000L;
                flag = (num2 > num3);
                break;
            }
        }
        switch (num)
        {
            case 0:
                result = SyncOperation.Upload;
                break;
            case 1:
                if (flag)
                {
                    result = SyncOperation.Upload;
                }
                break;
        }
        return result;
    }

    public SyncOperation DecideSyncAction(SyncRequest h, int i)
    {
        SyncOperation result = SyncOperation.Nothing;
        bool flag = false;
        int num = 0;
        int num2 = 0;
        string text = h.StoragePath.Replace(Messages.O(), Messages.o());
        ComparisonStopwatch.Start();
        for (int j = 0; j < PairStates[i].LocalItems.Count; j++)
        {
            if (text == PairStates[i].LocalItems[j].StoragePath)
            {
                if (h.IsFolder())
                {
                    num = 2;
                }
                else
                {
                    num = 1;
                }
                break;
            }
        }
        for (int k = 0; k < PairStates[i].FileIndex.Entries.Count; k++)
        {
            if (text == PairStates[i].FileIndex.Entries[k].Path)
            {
                num2 = 1;
                if (!h.IsFolder() && PairStates[i].PairAction != SyncOperation.OnlyUpload)
                {
                    if (SyncPriority == DateProirity.local)
                    {
                        DateTime dateTime = h.GetOriginalModifiedTime();
                        long num3 = dateTime.Ticks / 10000000L;
                        long num4 = PairStates[i].FileIndex.Entries[k].ModifiedUtc.Ticks / 10000000L;
                        flag = (num3 > num4);
                    }
                    else
                    {
                        DateTime universalTime = h.GetItem().LastModified.ToUniversalTime();
                        long num5 = universalTime.Ticks / 10000000L;
                        long num6 = PairStates[i].FileIndex.Entries[k].ServerModifiedUtc.Ticks / 10000000L;
                        flag = (num5 > num6);
                    }
                    break;
                }
                break;
            }
        }
        switch (num << 1 | num2)
        {
            case 0:
                result = SyncOperation.Download;
                break;
            case 1:
                if (!flag)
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
                if (flag)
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

    public SyncOperation DecideBothSidesAction(SyncRequest h, int i)
    {
        SyncOperation result = SyncOperation.Nothing;
        int num = 0;
        int num2 = 0;
        bool flag = false;
        bool flag2 = false;
        string text = h.StoragePath;
        ComparisonStopwatch.Start();
        for (int j = 0; j < PairStates[i].FileIndex.Entries.Count; j++)
        {
            if (text == PairStates[i].FileIndex.Entries[j].Path)
            {
                num = 1;
                PairStates[i].FileIndex.Entries[j].Action = FolderState.EntryState.Skipped;
                if (!h.IsFolder())
                {
                    long num3 = h.GetModifiedTime().Ticks / 10000000L;
                    long num4 = PairStates[i].FileIndex.Entries[j].ModifiedUtc.Ticks / 10000000L;
                    flag = (num3 > num4);
                }
                break;
            }
        }
        text = text.Replace(Messages.o(), Messages.O());
        for (int k = 0; k < PairStates[i].CloudItems.Count; k++)
        {
            if (text == PairStates[i].CloudItems[k].StoragePath)
            {
                if (h.IsFolder())
                {
                    num2 = 4;
                    break;
                }
                num2 = 1;
                if (num == 1 && flag)
                {
                    flag2 = true;
                    break;
                }
                break;
            }
        }
        switch (num << 1 | num2)
        {
            case 0:
                result = SyncOperation.Upload;
                break;
            case 2:
                if (flag)
                {
                    result = SyncOperation.Upload;
                }
                else
                {
                    result = SyncOperation.Delete;
                }
                break;
            case 1:
                if (flag2)
                {
                    result = SyncOperation.Upload;
                }
                break;
            case 3:
                if (flag2)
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

    public SyncOperation DecidePairDirection(int h)
    {
        SyncOperation result = SyncOperation.Nothing;
        PairStates[h].CloudCheckNeeded = YesNo.yes;
        try
        {
            StorageClient storage = PairStates[h].Storage;
            string[] parts = new string[5];
            parts[0] = PairStates[h].BucketName;
            parts[1] = Messages.O();
            parts[2] = PairStates[h].SystemFolder;
            parts[3] = Messages.W();
            parts[4] = PairStates[h].CloudFolder;
            StorageFile file = storage.GetFile(string.Concat(parts), true);
            PairStates[h].LastCloudTime = file.GetStamp();
            if (PairStates[h].LastCloudTime == DateTime.MinValue)
            {
                PairStates[h].LastCloudTime = DateTime.MaxValue;
            }
        }
        catch
        {
            Log.ErrorFormat(Messages.w(), PairStates[h].StateKey, StringCodec.DecodeBase64(PairStates[h].CloudFolder));
            PairStates[h].LastCloudTime = DateTime.MinValue;
        }
        if (PairStates[h].LastCloudTime == DateTime.MinValue || PairStates[h].LastCloudTime == DateTime.MaxValue)
        {
            PairStates[h].CloudCheckNeeded = YesNo.no;
        }
        DateTime dateTime;
        try
        {
            StateStore.ClearDateRange();
            dateTime = StateStore.GetTimestamp(PairStates[h].StateKey);
        }
        catch
        {
            Log.ErrorFormat(Messages.X(), PairStates[h].StateKey, PairStates[h].LocalFolder);
            dateTime = DateTime.MinValue;
        }
        if (PairStates[h].LastCloudTime > dateTime)
        {
            result = SyncOperation.OnlyDownload;
        }
        if (PairStates[h].LastCloudTime == dateTime)
        {
            Log.InfoFormat(Messages.x(), h, StringCodec.DecodeBase64(PairStates[h].CloudFolder));
            result = SyncOperation.OnlyUpload;
        }
        bool flag = HasLocalChanges(h);
        if (flag && result != SyncOperation.OnlyDownload)
        {
            result = SyncOperation.OnlyUpload;
        }
        if (flag && result == SyncOperation.OnlyDownload)
        {
            result = SyncOperation.Both;
        }
        if (!flag && result == SyncOperation.OnlyUpload)
        {
            result = SyncOperation.Nothing;
        }
        return result;
    }

    private bool HasLocalChanges(int h)
    {
        bool flag = false;
        Log.InfoFormat(Messages.Y(), h, StringCodec.DecodeBase64(PairStates[h].CloudFolder));
        RunIndexPhases(true, true, false, false, h);
        int num = 0;
        if (PairStates[h].LocalItems.Count != PairStates[h].FileIndex.Entries.Count)
        {
            flag = true;
        }
        int count = PairStates[h].LocalItems.Count;
        if (!flag)
        {
            for (int i = 0; i < count; i++)
            {
                for (int j = 0; j < count; j++)
                {
                    if (PairStates[h].LocalItems[i].StoragePath == PairStates[h].FileIndex.Entries[j].Path)
                    {
                        if (PairStates[h].LocalItems[i].IsFile())
                        {
                            long num2 = PairStates[h].LocalItems[i].GetModifiedTime().Ticks / 10000000L;
                            long num3 = PairStates[h].FileIndex.Entries[j].ModifiedUtc.Ticks / 10000000L;
                            if (num2 == num3)
                            {
                                num++;
                                continue;
                            }
                            flag = true;
                            break;
                        }
                        num++;
                    }
                }
                if (flag)
                {
                    break;
                }
            }
        }
        if (!flag && num != count)
        {
            flag = true;
        }
        if (flag)
        {
            Log.InfoFormat(Messages.y(), h, StringCodec.DecodeBase64(PairStates[h].CloudFolder));
        }
        else
        {
            Log.InfoFormat(Messages.Z(), h, StringCodec.DecodeBase64(PairStates[h].CloudFolder));
        }
        return flag;
    }

    public StorageFolder GetPairRoot(int h)
    {
        return PairStates[h].Storage.GetFolder(PairStates[h].BucketName + Messages.O() + PairStates[h].SystemFolder + Messages.W(), true);
    }

    public DateTime ProbeRemoteTime(SyncOperation h, int i)
    {
        string environmentVariable = Environment.GetEnvironmentVariable(Messages.z(), EnvironmentVariableTarget.User) ?? Path.GetTempPath();
        string text = environmentVariable + Messages.o() + PairStates[i].FolderHash;
        FileInfo fileInfo = new FileInfo(text);
        fileInfo.Create().Close();
        StorageClient localClient = new SettingsStorageClient(new PhysicalFileSettings());
        StorageFile file = localClient.GetFile(text, true);
        SyncRequest request = new SyncRequest(file, i);
        request.StoragePath = PairStates[i].CloudFolder;
        DateTime result = request.GetModifiedTime();
        StorageFolder root = GetPairRoot(i);
        try
        {
            Interlocked.Increment(ref PendingOperations);
            scheduler.Enqueue(request, root, h);
        }
        catch (Exception)
        {
            throw;
        }
        fileInfo.Delete();
        return result;
    }

    public void RecordPairResult(SyncOperation h, int i)
    {
        if (h != SyncOperation.Nothing)
        {
            DateTime probeTime = ProbeRemoteTime(h, i);
            StateStore.SaveTimestamp(PairStates[i].StateKey, probeTime);
        }
        else
        {
            ProbeRemoteTime(h, i);
            StateStore.SaveTimestamp(PairStates[i].StateKey, PairStates[i].LastCloudTime);
        }
    }

    public void RunIndexPhases(bool h, bool i, bool j, bool k, int l)
    {
        if (h)
        {
            StateStopwatch.Start();
            SaveState(l);
            StateStopwatch.Stop();
        }
        if (i)
        {
            LocalScanStopwatch.Start();
            RefreshLocalItems(l);
            LocalScanStopwatch.Stop();
        }
        if (j)
        {
            RemoteScanStopwatch.Start();
            RefreshCloudItems(l);
            RemoteScanStopwatch.Stop();
        }
        if (k)
        {
            ClearTrashItems(l);
        }
    }

    public void PushLocalChanges(int h)
    {
        for (int i = 0; i < PairStates[h].FileIndex.Entries.Count; i++)
        {
            SyncOperation action = ResolveIndexedAction(PairStates[h].FileIndex.Entries[i], h);
            switch (action)
            {
                case SyncOperation.Nothing:
                    break;
                case SyncOperation.Delete:
                    {
                        SyncRequest request2 = CreateRequestFromEntry(PairStates[h].FileIndex.Entries[i], h);
                        QueueTransfer(request2, null, SyncOperation.DeleteFromCloud, h);
                        break;
                    }
            }
        }
        for (int j = 0; j < PairStates[h].LocalItems.Count; j++)
        {
            SyncOperation action = DecideCloudUpload(PairStates[h].LocalItems[j], h);
            switch (action)
            {
                case SyncOperation.Nothing:
                    break;
                case SyncOperation.Upload:
                    {
                        SyncRequest request3 = PairStates[h].LocalItems[j];
                        StorageFolder folder = ResolveCloudFolder(request3, h);
                        QueueTransfer(request3, folder, SyncOperation.Upload, h);
                        break;
                    }
            }
        }
    }

    private SyncRequest CreateRequestFromEntry(FolderState.Entry h, int i)
    {
        string text = h.Path.Replace(Messages.o(), Messages.O());
        string path = PairStates[i].RemotePrefix + Messages.O() + text;
        SyncRequest request;
        if (h.Etag == Messages.O())
        {
            StorageFolder folder = PairStates[i].Storage.GetFolder(path, true);
            request = new SyncRequest(folder, i);
        }
        else
        {
            StorageFile file = PairStates[i].Storage.GetFile(path, true);
            request = new SyncRequest(file, i);
        }
        request.StoragePath = text;
        return request;
    }

    public void ApplyCloudChanges(int h)
    {
        Log.InfoFormat(Messages.aA(), h, StringCodec.DecodeBase64(PairStates[h].CloudFolder));
        RunIndexPhases(false, false, true, true, h);
        for (int i = 0; i < PairStates[h].CloudItems.Count; i++)
        {
            SyncOperation action = DecideSyncAction(PairStates[h].CloudItems[i], h);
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
                        SyncRequest request = PairStates[h].CloudItems[i];
                        StorageFolder folder = GetLocalFolder(request, h);
                        QueueTransfer(request, folder, SyncOperation.Download, h);
                        break;
                    }
                case SyncOperation.Delete:
                    {
                        SyncRequest request2 = PairStates[h].CloudItems[i];
                        QueueTransfer(request2, null, SyncOperation.DeleteFromCloud, h);
                        break;
                    }
                case SyncOperation.Update:
                    {
                        SyncRequest request3 = PairStates[h].CloudItems[i];
                        SyncRequest request4 = RefreshItemFromCloud(request3, h);
                        StateStore.SaveRecord(request4, request3, PairStates[h].StateKey);
                        break;
                    }
                case SyncOperation.Doubleload:
                    {
                        SyncRequest request = PairStates[h].CloudItems[i];
                        StorageFolder folder = GetLocalFolder(request, h);
                        QueueTransfer(request, folder, SyncOperation.Doubleload, h);
                        break;
                    }
            }
        }
    }

    public void ReconcileLocalItems(int h)
    {
        for (int i = 0; i < PairStates[h].LocalItems.Count; i++)
        {
            SyncOperation action = DecideBothSidesAction(PairStates[h].LocalItems[i], h);
            switch (action)
            {
                case SyncOperation.Nothing:
                    break;
                case SyncOperation.Upload:
                    {
                        SyncRequest request = PairStates[h].LocalItems[i];
                        StorageFolder folder = ResolveCloudFolder(request, h);
                        QueueTransfer(request, folder, SyncOperation.Upload, h);
                        break;
                    }
                case SyncOperation.Delete:
                    {
                        SyncRequest request2 = PairStates[h].LocalItems[i];
                        QueueTransfer(request2, null, SyncOperation.Trash, h);
                        break;
                    }
                case SyncOperation.Update:
                    {
                        SyncRequest request3 = PairStates[h].LocalItems[i];
                        DateTime remoteTime = GetRemoteTimestamp(request3, h);
                        StateStore.SaveRecordAt(request3, remoteTime, PairStates[h].StateKey);
                        break;
                    }
            }
        }
    }

    public void ProcessTrash(int h)
    {
        int count = PairStates[h].TrashItems.Count;
        for (int i = 0; i < count; i++)
        {
            for (int j = i + 1; j < count; j++)
            {
                if (PairStates[h].TrashItems[i].StoragePath.StartsWith(PairStates[h].TrashItems[j].StoragePath + Messages.o()))
                {
                    PairStates[h].TrashItems[i].IsIncluded = false;
                    break;
                }
            }
        }
        for (int k = 0; k < count; k++)
        {
            if (PairStates[h].TrashItems[k].IsIncluded)
            {
                QueueTransfer(PairStates[h].TrashItems[k], null, SyncOperation.DeleteFromLocal, h);
            }
            else
            {
                StateStore.DeleteRecord(PairStates[h].TrashItems[k], PairStates[h].StateKey);
            }
        }
    }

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
                    if (transaction != null && transaction.Connection != null)
                    {
                        transaction.Rollback();
                    }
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

    public void StartSync()
    {
        Configure(ProductSettings.Instance, ProductSettings.RegisteredAccounts);
    }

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

    public void ExecuteSyncCycle()
    {
        if (SyncPhase == 0)
        {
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
                CompletedCount = 0;
                QueuedCount = 0;
                SummaryPending = false;
                for (int i = ActivePairIndex; i <= LastActivePair; i++)
                {
                    if (PairStates[i].IsActive)
                    {
                        if (i == ActivePairIndex)
                        {
                            RaisePairsChanged();
                            ResetCounters();
                            Log.InfoFormat(Messages.P());
                            Log.InfoFormat(Messages.ac(), DateTime.Now.ToString());
                            Log.InfoFormat(Messages.P());
                        }
                        Log.InfoFormat(Messages.aD(), i, StringCodec.DecodeBase64(PairStates[i].CloudFolder));
                        PairStates[i].PairAction = DecidePairDirection(i);
                        Log.InfoFormat(Messages.ad(), i, StringCodec.DecodeBase64(PairStates[i].CloudFolder), PairStates[i].PairAction.ToString());
                        if (PairStates[i].PairAction != 0)
                        {
                            ComparisonStopwatch.Reset();
                            SyncStopwatch.Reset();
                            SyncStopwatch.Start();
                            PendingOperations = 0;
                            transaction = StateStore.BeginTransaction();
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
                            StateStore.CommitTransaction(transaction);
                            SyncStopwatch.Stop();
                            if (i == LastActivePair)
                            {
                                Log.InfoFormat(Messages.aG());
                                SyncPhase = 2;
                                SummaryPending = true;
                            }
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
                    if (SyncMode == ManualAuto.manual)
                    {
                        i = PairStates.Count - 1;
                    }
                }
                if (LastActivePair == -1)
                {
                    SyncPhase = 0;
                }
            }
        }
    }

    private void ResetCounters()
    {
        DeletedCloudCount = 0;
        DeletedLocalCount = 0;
        DownloadedCount = 0;
        UploadedCount = 0;
        OperationCount = 0;
    }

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

    public void AddPairsChanged(EventHandler<EventArgs> h)
    {
        EventHandler<EventArgs> source;
        EventHandler<EventArgs> eventHandler = this.pairsChanged;
        do
        {
            source = eventHandler;
            EventHandler<EventArgs> value = (EventHandler<EventArgs>)Delegate.Combine(source, h);
            eventHandler = Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.pairsChanged, value, source);
        }
        while (eventHandler != source);
    }

    public void RemovePairsChanged(EventHandler<EventArgs> h)
    {
        EventHandler<EventArgs> source;
        EventHandler<EventArgs> eventHandler = this.pairsChanged;
        do
        {
            source = eventHandler;
            EventHandler<EventArgs> value = (EventHandler<EventArgs>)Delegate.Remove(source, h);
            eventHandler = Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.pairsChanged, value, source);
        }
        while (eventHandler != source);
    }

    public void RaisePairsChanged()
    {
        EventHandler<EventArgs> eventHandler = this.pairsChanged;
        if (eventHandler != null)
        {
            eventHandler.Invoke(this, new EventArgs());
        }
    }

    public void AddPairsChanged(EventHandler<TransferProgressEventArgs> h)
    {
        EventHandler<TransferProgressEventArgs> source;
        EventHandler<TransferProgressEventArgs> eventHandler = this.syncResultReported;
        do
        {
            source = eventHandler;
            EventHandler<TransferProgressEventArgs> value = (EventHandler<TransferProgressEventArgs>)Delegate.Combine(source, h);
            eventHandler = Interlocked.CompareExchange<EventHandler<TransferProgressEventArgs>>(ref this.syncResultReported, value, source);
        }
        while (eventHandler != source);
    }

    public void RemovePairsChanged(EventHandler<TransferProgressEventArgs> h)
    {
        EventHandler<TransferProgressEventArgs> source;
        EventHandler<TransferProgressEventArgs> eventHandler = this.syncResultReported;
        do
        {
            source = eventHandler;
            EventHandler<TransferProgressEventArgs> value = (EventHandler<TransferProgressEventArgs>)Delegate.Remove(source, h);
            eventHandler = Interlocked.CompareExchange<EventHandler<TransferProgressEventArgs>>(ref this.syncResultReported, value, source);
        }
        while (eventHandler != source);
    }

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
        TransferProgress value = new TransferProgress(null, operation, UploadedCount, DownloadedCount, DeletedLocalCount, DeletedCloudCount, OperationCount, elapsed);
        EventHandler<TransferProgressEventArgs> eventHandler = syncResultReported;
        if (eventHandler != null)
        {
            eventHandler.Invoke(this, new TransferProgressEventArgs(value));
        }
    }

    public void AddItemProcessed(EventHandler<TransferProgressEventArgs> h)
    {
        EventHandler<TransferProgressEventArgs> source;
        EventHandler<TransferProgressEventArgs> eventHandler = this.itemProcessed;
        do
        {
            source = eventHandler;
            EventHandler<TransferProgressEventArgs> value = (EventHandler<TransferProgressEventArgs>)Delegate.Combine(source, h);
            eventHandler = Interlocked.CompareExchange<EventHandler<TransferProgressEventArgs>>(ref this.itemProcessed, value, source);
        }
        while (eventHandler != source);
    }

    public void RemoveItemProcessed(EventHandler<TransferProgressEventArgs> h)
    {
        EventHandler<TransferProgressEventArgs> source;
        EventHandler<TransferProgressEventArgs> eventHandler = this.itemProcessed;
        do
        {
            source = eventHandler;
            EventHandler<TransferProgressEventArgs> value = (EventHandler<TransferProgressEventArgs>)Delegate.Remove(source, h);
            eventHandler = Interlocked.CompareExchange<EventHandler<TransferProgressEventArgs>>(ref this.itemProcessed, value, source);
        }
        while (eventHandler != source);
    }

    public void NotifyItemProcessed(SyncRequest item, SyncOperation operation)
    {
        TransferProgress value = new TransferProgress(item, operation, UploadedCount, DownloadedCount, DeletedLocalCount, DeletedCloudCount, OperationCount, Messages.P());
        EventHandler<TransferProgressEventArgs> eventHandler = itemProcessed;
        if (eventHandler != null)
        {
            eventHandler.Invoke(this, new TransferProgressEventArgs(value));
        }
    }

    public void AddItemStateChanged(EventHandler<TransferProgressEventArgs> h)
    {
        EventHandler<TransferProgressEventArgs> source;
        EventHandler<TransferProgressEventArgs> eventHandler = this.itemStateChanged;
        do
        {
            source = eventHandler;
            EventHandler<TransferProgressEventArgs> value = (EventHandler<TransferProgressEventArgs>)Delegate.Combine(source, h);
            eventHandler = Interlocked.CompareExchange<EventHandler<TransferProgressEventArgs>>(ref this.itemStateChanged, value, source);
        }
        while (eventHandler != source);
    }

    public void RemoveItemStateChanged(EventHandler<TransferProgressEventArgs> h)
    {
        EventHandler<TransferProgressEventArgs> source;
        EventHandler<TransferProgressEventArgs> eventHandler = this.itemStateChanged;
        do
        {
            source = eventHandler;
            EventHandler<TransferProgressEventArgs> value = (EventHandler<TransferProgressEventArgs>)Delegate.Remove(source, h);
            eventHandler = Interlocked.CompareExchange<EventHandler<TransferProgressEventArgs>>(ref this.itemStateChanged, value, source);
        }
        while (eventHandler != source);
    }

    public void NotifyItemStateChanged(SyncRequest item, SyncOperation operation)
    {
        TransferProgress value = new TransferProgress(item, operation, UploadedCount, DownloadedCount, DeletedLocalCount, DeletedCloudCount, OperationCount, Messages.P());
        EventHandler<TransferProgressEventArgs> eventHandler = itemStateChanged;
        if (eventHandler != null)
        {
            eventHandler.Invoke(this, new TransferProgressEventArgs(value));
        }
    }

    public void AddItemProcessed(EventHandler<EventArgs> h)
    {
        EventHandler<EventArgs> source;
        EventHandler<EventArgs> eventHandler = this.statusChanged;
        do
        {
            source = eventHandler;
            EventHandler<EventArgs> value = (EventHandler<EventArgs>)Delegate.Combine(source, h);
            eventHandler = Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.statusChanged, value, source);
        }
        while (eventHandler != source);
    }

    public void RemoveItemProcessed(EventHandler<EventArgs> h)
    {
        EventHandler<EventArgs> source;
        EventHandler<EventArgs> eventHandler = this.statusChanged;
        do
        {
            source = eventHandler;
            EventHandler<EventArgs> value = (EventHandler<EventArgs>)Delegate.Remove(source, h);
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

    private void OnTransferProgress(object sender, TransferProgressEventArgs e)
    {
        NotifyItemStateChanged(e.GetProgress().Item, e.GetProgress().Operation);
    }

    private void OnQueueItemCompleted(object sender, QueueItemEventArgs e)
    {
        Interlocked.Decrement(ref PendingOperations);
        SyncOperation operation = e.GetItem().Operation;
        int level = e.GetItem().Item.Level;
        switch (operation)
        {
            case SyncOperation.Download:
                {
                    Interlocked.Increment(ref DownloadedCount);
                    Interlocked.Increment(ref CompletedCount);
                    if (e.GetItem().Status == CommandQueue.QueueItemStatus.Done)
                    {
                        SyncRequest request = RefreshItemFromCloud(e.GetItem().Item, level);
                        StateStore.SaveRecord(request, e.GetItem().Item, PairStates[level].StateKey);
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
                        SyncRequest request2 = RefreshItemFromCloud(e.GetItem().Item, level);
                        StateStore.SaveRecord(request2, e.GetItem().Item, PairStates[level].StateKey);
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
                        DateTime remoteTime = GetRemoteTimestamp(e.GetItem().Item, level);
                        StateStore.SaveRecordAt(e.GetItem().Item, remoteTime, PairStates[level].StateKey);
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
                        StateStore.DeleteRecord(e.GetItem().Item, PairStates[level].StateKey);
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
                    StateStore.DeleteRecord(e.GetItem().Item, PairStates[level].StateKey);
                }
                else
                {
                    Interlocked.Decrement(ref DeletedLocalCount);
                }
                NotifyItemProcessed(e.GetItem().Item, SyncOperation.DeletedFromLocal);
                break;
        }
    }

    public static int CreateUploadMarker(string cloudFolder, SolleToAccountSettings account)
    {
        CommandScheduler markerScheduler = new CommandScheduler();
        int result = 1;
        StorageClient storage = StoreFactory.CreateStore(account.Settings);
        string text = account.BucketName + Messages.aK() + cloudFolder;
        string str = account.BucketName + Messages.ak() + StringCodec.DecodeBase64(cloudFolder);
        try
        {
            StorageFile file = storage.GetFile(text, true);
            if (!file.Exists())
            {
                string environmentVariable = Environment.GetEnvironmentVariable(Messages.z(), EnvironmentVariableTarget.User) ?? Path.GetTempPath();
                string text2 = environmentVariable + Messages.o() + cloudFolder;
                FileInfo fileInfo = new FileInfo(text2);
                fileInfo.Create().Close();
                StorageClient localClient = new SettingsStorageClient(new PhysicalFileSettings());
                StorageFile localFile = localClient.GetFile(text2, true);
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
                    Log.ErrorFormat(Messages.aL(), str, ex);
                    result = 0;
                }
                fileInfo.Delete();
            }
            else
            {
                result = 2;
            }
        }
        catch (Exception ex2)
        {
            Log.ErrorFormat(Messages.al(), str, ex2);
            result = 0;
        }
        return result;
    }

    public static int CreateFolderMarker(string cloudFolder, SolleToAccountSettings account)
    {
        CommandScheduler markerScheduler = new CommandScheduler();
        int result = 1;
        StorageClient storage = StoreFactory.CreateStore(account.Settings);
        string text = account.BucketName + Messages.ak() + cloudFolder;
        string str = account.BucketName + Messages.ak() + StringCodec.DecodeBase64(cloudFolder);
        try
        {
            StorageFolder folder = storage.GetFolder(text, true);
            if (!folder.Exists())
            {
                string environmentVariable = Environment.GetEnvironmentVariable(Messages.z(), EnvironmentVariableTarget.User) ?? Path.GetTempPath();
                string text2 = environmentVariable + Messages.o() + cloudFolder;
                DirectoryInfo directoryInfo = new DirectoryInfo(text2);
                if (!directoryInfo.Exists)
                {
                    directoryInfo.Create();
                }
                StorageClient localClient = new SettingsStorageClient(new PhysicalFileSettings());
                StorageFolder localFolder = localClient.GetFolder(text2, false);
                SyncRequest request = new SyncRequest(localFolder, 0);
                request.StoragePath = cloudFolder;
                StorageFolder targetFolder = storage.GetFolder(account.BucketName + Messages.ak(), true);
                try
                {
                    markerScheduler.Enqueue(request, targetFolder, SyncOperation.Upload);
                }
                catch (Exception ex)
                {
                    Log.ErrorFormat(Messages.aM(), str, ex);
                    result = 0;
                }
                directoryInfo.Delete();
            }
            else
            {
                result = 2;
            }
        }
        catch (Exception ex2)
        {
            Log.ErrorFormat(Messages.am(), str, ex2);
            result = 0;
        }
        return result;
    }

    public static List<string> ListBucketFolders(SolleToAccountSettings account)
    {
        StorageClient storage = StoreFactory.CreateStore(account.Settings);
        List<string> list = new List<string>();
        StorageFolder root = storage.GetRoot();
        StorageFolder folder = root.GetFolder(account.BucketName + Messages.aN(), true);
        StorageListOptions options = null;
        StorageEntry[] array = folder.List(Messages.P(), options);
        foreach (StorageEntry entry in array)
        {
            if (!(entry.Name == Messages.an()))
            {
                try
                {
                    string item = StringCodec.DecodeBase64(entry.Name);
                    list.Add(item);
                }
                catch (Exception ex)
                {
                    Log.ErrorFormat(Messages.aO(), entry.Name, ex.Message);
                }
            }
        }
        return list;
    }
}
