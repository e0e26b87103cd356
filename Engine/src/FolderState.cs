/*
 * Holds the in-memory sync index for one folder pair: a list of path entries, each with UTC
 * timestamps, an etag, a state and a revision, plus the last sync time.
 */
using System;
using System.Collections.Generic;

public class FolderState
{
    public class Entry
    {
        public string Path;
        public DateTime CreatedUtc;
        public DateTime ModifiedUtc;
        public DateTime ServerModifiedUtc;
        public string Etag;
        public EntryState Action;
        public int Revision;

        public Entry()
        {
            Revision = -1;
        }
    }

    public enum EntryState
    {
        Pending = 0,
        Skipped = 1,
    }

    public List<Entry> Entries = new List<Entry>();
    public DateTime LastSyncTime;
}
