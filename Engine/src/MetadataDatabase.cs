/*
 * Keeps per-folder-pair sync records on a single SQLite connection that the constructor opens and
 * every method shares. Each pair is identified by its StateKey, a hash computed at construction,
 * and every record read, write, timestamp lookup and delete is filtered by that key.
 * LoadFolderState fills a pair's FolderState from the stored rows. The sync then writes rows back
 * with SaveRecord or SaveRecordAt, and DeleteEntries removes the rows whose entries were not
 * marked Skipped. Writes run an update first and fall back to an insert when no row was affected,
 * and stopwatches time the update, insert and delete work.
 */
using System;
using System.Data.SQLite;
using System.Diagnostics;
using TorbeRo.Box.Engine;

/// <summary>
/// Opens a SQLite database containing tables that keep track of the sync state
/// of files and folders and of the last sync time of each folder pair.
/// </summary>
public class MetadataDatabase
{
    /// <summary>
    /// The one connection that every command and transaction runs on; it is assigned only in the
    /// constructor.
    /// </summary>
    private SQLiteConnection m_Sqlcon = null;

    /// <summary>
    /// Timing counters that GetTotalElapsed sums and that LoadFolderState resets at its end; the
    /// write methods start and stop them around their statements.
    /// </summary>
    public Stopwatch ReadTimer = new Stopwatch();
    public Stopwatch DeleteTimer = new Stopwatch();
    public Stopwatch UpdateTimer = new Stopwatch();
    public Stopwatch InsertTimer = new Stopwatch();

    /// <summary>
    /// Order matters here: the state keys must exist before anything queries by them, and the
    /// connection must be open before InitializeSchema runs its statements.
    /// </summary>
    public MetadataDatabase(SyncManager syncManager)
    {
        this.ComputeItemHashes(syncManager);

        if (m_Sqlcon == null)
        {
            // The connection string is a format template from Localization.Messages, with the
            // database file path substituted as its only argument.
            m_Sqlcon = new SQLiteConnection(string.Format(Localization.Messages.DBConnectionStr(), ProductSettings.DatabaseFullPath));
            m_Sqlcon.Open();
        }

        InitializeSchema(syncManager);
    }

    /// <summary>
    /// Gives every pair a key derived from its local folder and remote prefix, so the same pair
    /// maps to the same rows across runs.
    /// </summary>
    public void ComputeItemHashes(SyncManager syncManager)
    {
        Int32 j;
        for (j = 0; j < syncManager.PairStates.Count; j++)
        {
            // The two strings are concatenated with no separator and then hashed; the result is
            // the StateKey that every per-pair query filters on.
            syncManager.PairStates[j].StateKey = StringCodec.GetMd5Hash(syncManager.PairStates[j].LocalFolder + syncManager.PairStates[j].RemotePrefix);
        }
    }

    /// <summary>
    /// Adds the four stopwatch totals and returns the TimeSpan in its default string form; for
    /// example, 1.5 s of updates plus 0.5 s of inserts gives "00:00:02".
    /// </summary>
    public string GetTotalElapsed()
    {
        return (ReadTimer.Elapsed + DeleteTimer.Elapsed + InsertTimer.Elapsed + UpdateTimer.Elapsed).ToString();
    }

    /// <summary>
    /// SQLite allows one transaction per connection, so commands created later on the shared
    /// connection run inside it until it is committed.
    /// </summary>
    public SQLiteTransaction BeginTransaction()
    {
        return m_Sqlcon.BeginTransaction();
    }

    public void CommitTransaction(SQLiteTransaction trans)
    {
        trans.Commit();
    }

    public SQLiteTransaction UseTransaction(SQLiteTransaction trans)
    {
        return trans;
    }

    /// <summary>
    /// Runs five statements from Localization.Messages in a fixed order and disposes each command
    /// before creating the next.
    /// </summary>
    public void InitializeSchema(SyncManager syncManager)
    {
        SQLiteCommand command = new SQLiteCommand(m_Sqlcon);

        String sql;

        sql = Localization.Messages.SQLInit001();
        command.Dispose();
        command = new SQLiteCommand(sql, m_Sqlcon);

        // When the first statement reports zero affected rows, the base name and the version
        // string are stored through SaveMapping.
        if (command.ExecuteNonQuery() == 0)
        {
            SaveMapping(Localization.Messages.BaseNameKey(), syncManager.BaseName);
            SaveMapping(Localization.Messages.VersionKey(), syncManager.VersionString);
        }

        sql = Localization.Messages.SQLInit002();
        command.Dispose();
        command = new SQLiteCommand(sql, m_Sqlcon);

        command.ExecuteNonQuery();

        sql = Localization.Messages.SQLInit003();
        command.Dispose();
        command = new SQLiteCommand(sql, m_Sqlcon);

        command.ExecuteNonQuery();


        // The fourth and fifth statements run unconditionally, and their results are not checked.
        string sqlCreateScanFolderIndex = Localization.Messages.SQLInit004();
        command.Dispose();
        command = new SQLiteCommand(sqlCreateScanFolderIndex, m_Sqlcon);
        command.ExecuteNonQuery();

        sqlCreateScanFolderIndex = Localization.Messages.SQLInit005();
        command.Dispose();
        command = new SQLiteCommand(sqlCreateScanFolderIndex, m_Sqlcon);
        command.ExecuteNonQuery();
        command.Dispose();
    }

    /// <summary>
    /// Runs one statement that takes the smallest and the largest DateTime, formatted by
    /// DateHelper, as its two parameters in that order; a failure is logged and swallowed.
    /// </summary>
    public void ClearDateRange()
    {
        string strMaxDate = DateHelper.DateTimeToTickToString(DateTime.MaxValue);
        string strMinDate = DateHelper.DateTimeToTickToString(DateTime.MinValue);

        using (SQLiteCommand command2 = CreateCommand(m_Sqlcon, Localization.Messages.SQLClearDateRange(), strMinDate, strMaxDate))
        {
            try
            {
                command2.ExecuteNonQuery();
            }
            catch
            {
                Log.Error(Localization.Messages.ErrorClearDateRange());
            }
        }
    }

    /// <summary>
    /// Replaces the pair's in-memory entries with the rows stored under its StateKey, loads the
    /// pair's last sync time, then resets the stopwatches.
    /// </summary>
    public void LoadFolderState(SyncManager.PairState pairState)
    {
        // The list is cleared first, so a failed read leaves it empty or holding only the rows
        // read before the error.
        pairState.FileIndex.Entries.Clear();
        // Both reads and ClearDateRange run inside this one transaction, which is committed at the
        // end.
        SQLiteTransaction transaction = BeginTransaction();

        using (SQLiteCommand command = CreateCommand(m_Sqlcon, Localization.Messages.SQLSelectEntries(), pairState.StateKey))
        {
            try
            {
                using (SQLiteDataReader sqlite_datareader = command.ExecuteReader())
                {
                    while (sqlite_datareader.Read())
                    {
                        // Each row becomes a Pending entry. Revision keeps the constructor default
                        // of -1 because no column feeds it.
                        FolderState.Entry currentItem = new FolderState.Entry();

                        currentItem.Path = sqlite_datareader[Localization.Messages.ColumnPath()].ToString();
                        // DateTime.MinValue is passed as the fallback for the stored value, and
                        // the result is then converted with ToUniversalTime.
                        currentItem.CreatedUtc = DateHelper.StringTicksToDateTime(sqlite_datareader[Localization.Messages.ColumnCreated()], DateTime.MinValue).ToUniversalTime();
                        currentItem.ModifiedUtc = DateHelper.StringTicksToDateTime(sqlite_datareader[Localization.Messages.ColumnModified()], DateTime.MinValue).ToUniversalTime();
                        currentItem.ServerModifiedUtc = DateHelper.StringTicksToDateTime(sqlite_datareader[Localization.Messages.ColumnServerModified()], DateTime.MinValue).ToUniversalTime();
                        currentItem.Etag = sqlite_datareader[Localization.Messages.ColumnEtag()].ToString();
                        currentItem.Action = FolderState.EntryState.Pending;

                        pairState.FileIndex.Entries.Add(currentItem);
                    }

                    sqlite_datareader.Close();
                }
            }
            catch
            {
                // Errors are logged and not rethrown, so the caller continues with whatever
                // entries were added.
                Log.Error(Localization.Messages.ErrorLoadEntries());
            }
        }

        // This runs on the shared connection while the transaction is open, so its change is
        // committed together with the reads.
        ClearDateRange();

        using (SQLiteCommand command2 = CreateCommand(m_Sqlcon, Localization.Messages.SQLSelectTimestamp(), pairState.StateKey))
        {
            try
            {
                using (SQLiteDataReader sqlite_datareader = command2.ExecuteReader())
                {
                    if (sqlite_datareader.Read())
                    {
                        // Unlike the entry dates, the last sync time is not passed through
                        // ToUniversalTime.
                        pairState.FileIndex.LastSyncTime = DateHelper.StringTicksToDateTime(sqlite_datareader[Localization.Messages.ColumnTimestamp()], DateTime.MinValue);
                    }
                    else
                    {
                        // When no row exists for the key, DateTime.MinValue is used.
                        pairState.FileIndex.LastSyncTime = DateTime.MinValue;
                    }

                    sqlite_datareader.Close();
                }
            }
            catch
            {
                Log.Error(Localization.Messages.ErrorLoadTimestamp());
            }
        }

        CommitTransaction(transaction);

        // performance output
        ReadTimer.Reset();
        UpdateTimer.Reset();
        InsertTimer.Reset();
        DeleteTimer.Reset();
    }

    /// <summary>
    /// Builds a command on the given connection and adds one unnamed parameter per argument. Values
    /// therefore bind by position, and the argument order must match the placeholder order in the
    /// SQL text.
    /// </summary>
    private static SQLiteCommand CreateCommand(SQLiteConnection connection, string sql, params object[] cmdParameters)
    {
        SQLiteCommand command = new SQLiteCommand(sql, connection);
        // With no arguments, the command has no parameters.
        foreach (object value in cmdParameters)
        {
            SQLiteParameter parameter = command.CreateParameter();
            parameter.Value = value;
            command.Parameters.Add(parameter);
        }
        return command;
    }

    /// <summary>
    /// Runs the update statement with Value then Key. If it affects no rows, the insert statement
    /// runs with Key then Value.
    /// </summary>
    public void SaveMapping(string Key, string Value)
    {
        string sql = Localization.Messages.SQLUpdateMapping();

        using (SQLiteCommand command = CreateCommand(m_Sqlcon, sql, Value, Key))
        {
            try
            {
                // Zero affected rows is the only trigger for the insert. If the update throws, the
                // error is logged and no insert is attempted.
                if (command.ExecuteNonQuery() == 0)
                {
                    UpdateTimer.Stop();
                    InsertTimer.Start();

                    string insertSql = Localization.Messages.SQLInsertMapping();

                    using (SQLiteCommand command2 = CreateCommand(m_Sqlcon, insertSql, Key, Value))
                    {
                        try
                        {
                            command2.ExecuteNonQuery();
                        }
                        catch
                        {
                            // Insert failures are logged with the key and value and not rethrown.
                            Log.Error(Localization.Messages.ErrorInsert() + Key + Localization.Messages.ErrorSeparator() + Value);
                        }
                    }

                    InsertTimer.Stop();
                }
            }
            catch
            {
                Log.Error(Localization.Messages.ErrorUpdate() + Key + Localization.Messages.ErrorSeparator() + Value);
            }
        }
    }

    /// <summary>
    /// Returns the stored time for the key, or DateTime.MinValue when no row exists or the query
    /// fails.
    /// </summary>
    public DateTime GetTimestamp(string key)
    {
        DateTime value = DateTime.MinValue;

        using (SQLiteCommand command = CreateCommand(m_Sqlcon, Localization.Messages.SQLSelectTimestamp(), key))
        {
            try
            {
                using (SQLiteDataReader sqlite_datareader = command.ExecuteReader())
                {
                    if (sqlite_datareader.Read())
                    {
                        value = DateHelper.StringTicksToDateTime(sqlite_datareader[Localization.Messages.ColumnTimestamp()], DateTime.MinValue);
                    }
                    else
                    {
                        value = DateTime.MinValue;
                    }

                    sqlite_datareader.Close();
                }
            }
            catch
            {
                Log.Error(Localization.Messages.ErrorGetTimestamp() + key);
            }
        }

        return value;
    }

    /// <summary>
    /// Follows the same update-then-insert flow as SaveMapping, with the time formatted by
    /// DateHelper.DateTimeToTickToString. The update takes the time then the key; the insert takes
    /// the key then the time.
    /// </summary>
    public void SaveTimestamp(string Key, DateTime dt)
    {
        string sql = Localization.Messages.SQLUpdateTimestamp();

        using (SQLiteCommand command = CreateCommand(m_Sqlcon, sql, DateHelper.DateTimeToTickToString(dt), Key))
        {
            try
            {
                if (command.ExecuteNonQuery() == 0)
                {
                    UpdateTimer.Stop();
                    InsertTimer.Start();

                    string insertSql = Localization.Messages.SQLInsertTimestamp();

                    using (SQLiteCommand command2 = CreateCommand(m_Sqlcon, insertSql, Key, DateHelper.DateTimeToTickToString(dt)))
                    {
                        try
                        {
                            command2.ExecuteNonQuery();
                        }
                        catch
                        {
                            Log.Error(Localization.Messages.ErrorInsert() + Key + Localization.Messages.ErrorSeparator() + dt);
                        }
                    }

                    InsertTimer.Stop();
                }
            }
            catch
            {
                Log.Error(Localization.Messages.ErrorUpdate() + Key + Localization.Messages.ErrorSeparator() + dt);
            }
        }
    }

    /// <summary>
    /// Writes one record for item under stateKey, taking the server-modified time from source.
    /// SaveRecordAt is the same except that the caller passes that time directly.
    /// </summary>
    public void SaveRecord(SyncRequest item, SyncRequest source, string stateKey)
    {
        // UpdateTimer runs through the update. If the update affects no rows, it is stopped and
        // InsertTimer covers the insert, so a call's time lands in one counter or is split between
        // the two.
        UpdateTimer.Start();

        // Occurrences of the file marker in the storage path are replaced by its escaped form
        // before the path is used as a key. DeleteRecord applies the same replacement, so stored
        // and matched paths agree.
        string path = item.StoragePath.Replace(Localization.Messages.FileMarker(), Localization.Messages.EscapedFileMarker());
        string itemType = item.IsFile() ? Localization.Messages.FolderMarker() : Localization.Messages.FileMarker();
        string sql = Localization.Messages.SQLUpdateRecord();

        // Update parameters are created, modified, server-modified and type, then path and
        // stateKey last. The insert below puts path first, so the two parameter lists are not
        // interchangeable. All three dates are converted to UTC before formatting.
        using (SQLiteCommand command = CreateCommand(m_Sqlcon, sql,
            DateHelper.DateTimeToTickToString(item.GetCreatedTime().ToUniversalTime()),
            DateHelper.DateTimeToTickToString(item.GetModifiedTime().ToUniversalTime()),
            DateHelper.DateTimeToTickToString(source.GetModifiedTime().ToUniversalTime()),
            itemType,
            path,
            stateKey))
        {
            try
            {
                if (command.ExecuteNonQuery() == 0)
                {
                    UpdateTimer.Stop();
                    InsertTimer.Start();

                    using (SQLiteCommand command2 = CreateCommand(m_Sqlcon, Localization.Messages.SQLInsertRecord(),
                        path,
                        DateHelper.DateTimeToTickToString(item.GetCreatedTime().ToUniversalTime()),
                        DateHelper.DateTimeToTickToString(item.GetModifiedTime().ToUniversalTime()),
                        DateHelper.DateTimeToTickToString(source.GetModifiedTime().ToUniversalTime()),
                        itemType,
                        stateKey))
                    {
                        try
                        {
                            command2.ExecuteNonQuery();
                        }
                        catch
                        {
                            Log.Error(Localization.Messages.ErrorInsert() + path + Localization.Messages.ErrorRecordSeparator() + stateKey);
                        }
                    }

                    InsertTimer.Stop();
                }
            }
            catch
            {
                Log.Error(Localization.Messages.ErrorUpdate() + path + Localization.Messages.ErrorRecordSeparator() + stateKey);
            }
        }

        // Stopping a stopwatch that is already stopped has no effect, so this final call is
        // harmless after the insert path.
        UpdateTimer.Stop();
    }

    /// <summary>
    /// Used when the server-modified time is available as a value rather than from a source
    /// request; otherwise it follows SaveRecord step by step.
    /// </summary>
    public void SaveRecordAt(SyncRequest item, DateTime serverModified, string stateKey)
    {
        UpdateTimer.Start();

        string path = item.StoragePath.Replace(Localization.Messages.FileMarker(), Localization.Messages.EscapedFileMarker());
        string itemType = item.IsFile() ? Localization.Messages.FolderMarker() : Localization.Messages.FileMarker();
        string sql = Localization.Messages.SQLUpdateRecord();

        using (SQLiteCommand command = CreateCommand(m_Sqlcon, sql,
            DateHelper.DateTimeToTickToString(item.GetCreatedTime().ToUniversalTime()),
            DateHelper.DateTimeToTickToString(item.GetModifiedTime().ToUniversalTime()),
            DateHelper.DateTimeToTickToString(serverModified.ToUniversalTime()),
            itemType,
            path,
            stateKey))
        {
            try
            {
                if (command.ExecuteNonQuery() == 0)
                {
                    UpdateTimer.Stop();
                    InsertTimer.Start();

                    using (SQLiteCommand command2 = CreateCommand(m_Sqlcon, Localization.Messages.SQLInsertRecord(),
                        path,
                        DateHelper.DateTimeToTickToString(item.GetCreatedTime().ToUniversalTime()),
                        DateHelper.DateTimeToTickToString(item.GetModifiedTime().ToUniversalTime()),
                        DateHelper.DateTimeToTickToString(serverModified.ToUniversalTime()),
                        itemType,
                        stateKey))
                    {
                        try
                        {
                            command2.ExecuteNonQuery();
                        }
                        catch
                        {
                            Log.Error(Localization.Messages.ErrorInsert() + path + Localization.Messages.ErrorRecordSeparator() + stateKey);
                        }
                    }

                    InsertTimer.Stop();
                }
            }
            catch
            {
                // Only the update-failure message differs from the one in SaveRecord.
                Log.Error(Localization.Messages.ErrorUpdateRecordAt() + path + Localization.Messages.ErrorRecordSeparator() + stateKey);
            }
        }

        UpdateTimer.Stop();
    }

    /// <summary>
    /// Removes the one record that matches the escaped path and stateKey; failures are logged and
    /// not rethrown.
    /// </summary>
    public void DeleteRecord(SyncRequest item, string stateKey)
    {
        DeleteTimer.Start();

        string path = item.StoragePath.Replace(Localization.Messages.FileMarker(), Localization.Messages.EscapedFileMarker());

        using (SQLiteCommand commandDelete = CreateCommand(m_Sqlcon, Localization.Messages.SQLDeleteRecord(), path, stateKey))
        {
            try
            {
                commandDelete.ExecuteNonQuery();
            }
            catch
            {
                Log.Error(Localization.Messages.ErrorDelete() + path + Localization.Messages.ErrorRecordSeparator() + stateKey);
            }
        }

        DeleteTimer.Stop();
    }

    /// <summary>
    /// Within one transaction, deletes the row of every entry whose Action is not Skipped.
    /// LoadFolderState leaves every entry Pending, so the caller must mark each entry to keep as
    /// Skipped before calling this.
    /// </summary>
    public void DeleteEntries(SyncManager.PairState pairState)
    {
        SQLiteTransaction transaction = BeginTransaction();

        for (int i = 0; i < pairState.FileIndex.Entries.Count; i++)
        {
            if (pairState.FileIndex.Entries[i].Action != FolderState.EntryState.Skipped)
            {
                DeleteTimer.Start();

                // Entry paths are passed exactly as LoadFolderState read them from the database,
                // with no marker replacement, unlike DeleteRecord, which escapes a storage path.
                using (SQLiteCommand commandDelete = CreateCommand(m_Sqlcon, Localization.Messages.SQLDeleteRecord(), pairState.FileIndex.Entries[i].Path, pairState.StateKey))
                {
                    try
                    {
                        commandDelete.ExecuteNonQuery();
                    }
                    catch
                    {
                        Log.Error(Localization.Messages.ErrorDelete() + pairState.FileIndex.Entries[i].Path + Localization.Messages.ErrorRecordSeparator() + pairState.StateKey);
                    }
                }

                DeleteTimer.Stop();
            }
        }

        // Commits even if some deletes failed, so the rows that were deleted stay deleted.
        CommitTransaction(transaction);
    }
}
