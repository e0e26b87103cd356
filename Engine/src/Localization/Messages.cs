/*
 * Returns the engine's fixed strings from static methods: path pieces of the system-folder layout,
 * SQL and column names for the state database, and format strings for messages. Path members are
 * built from one another, so changing the system folder or MarkerFolder moves every derived path.
 * Format members take positional placeholders for string.Format.
 */
namespace Localization
{
    /// <summary>
    /// The engine's string table. Members that SQL, paths, headers, keys or the database need return those values;
    /// members that only carry text for people return a neutral placeholder built from the member's name.
    /// </summary>
    public static class Messages
    {
        // Name of the sub-folder of the system folder that holds the pairs' marker objects.
        // '.' is outside the Base64Codec alphabet, so no encoded pair folder can have this name.
        private const string MarkerFolder = ".markers";

        // Paths, separators, headers
        public static string P() { return ""; }
        /// <summary>
        /// O returns a forward slash and o a backslash.
        /// </summary>
        public static string O() { return "/"; }
        public static string o() { return "\\"; }
        /// <summary>
        /// Reads SystemFolder from a new CommonOptions on every call, so aK, ak and aN follow the
        /// value that CommonOptions gives at that moment.
        /// </summary>
        public static string t() { return new TorbeRo.Box.Engine.CommonOptions().SystemFolder; }
        public static string V() { return "Last-Modified"; }
        /// <summary>
        /// With a system folder S, aK gives "/S/.markers/", ak gives "/S/" and aN gives "/S".
        /// </summary>
        public static string W() { return "/" + MarkerFolder + "/"; }
        public static string z() { return "TEMP"; }
        public static string aK() { return "/" + t() + W(); }
        public static string ak() { return "/" + t() + "/"; }
        public static string aN() { return "/" + t(); }
        /// <summary>
        /// The bare marker folder name, with no slashes.
        /// </summary>
        public static string an() { return MarkerFolder; }
        public static string HashSeparator() { return "-"; }

        // State database
        public static string DBConnectionStr() { return "Data Source={0};Version=3;"; }
        /// <summary>
        /// The connection string above has one placeholder, {0}, for the database file. Every
        /// schema statement uses IF NOT EXISTS, so running all five on an existing database changes
        /// nothing.
        /// </summary>
        public static string SQLInit001() { return "CREATE TABLE IF NOT EXISTS Info (Key TEXT PRIMARY KEY, Value TEXT)"; }
        /// <summary>
        /// Items has no primary key; updates and deletes find a row by Path and PairKey together,
        /// which the index IX_Items_PairKey_Path covers.
        /// </summary>
        public static string SQLInit002() { return "CREATE TABLE IF NOT EXISTS Items (PairKey TEXT, Path TEXT, Created TEXT, Modified TEXT, ServerModified TEXT, Type TEXT)"; }
        public static string SQLInit003() { return "CREATE TABLE IF NOT EXISTS PairTimes (PairKey TEXT PRIMARY KEY, SyncTime TEXT)"; }
        public static string SQLInit004() { return "CREATE INDEX IF NOT EXISTS IX_Items_PairKey ON Items(PairKey)"; }
        public static string SQLInit005() { return "CREATE INDEX IF NOT EXISTS IX_Items_PairKey_Path ON Items(PairKey, Path)"; }
        public static string BaseNameKey() { return "Name"; }
        public static string VersionKey() { return "Version"; }
        /// <summary>
        /// Parameters are positional, so callers must bind them in the order the ? marks appear:
        /// Value before Key here.
        /// </summary>
        public static string SQLUpdateMapping() { return "UPDATE Info SET Value=? WHERE Key=?"; }
        public static string SQLInsertMapping() { return "INSERT INTO Info (Key, Value) VALUES (?, ?)"; }
        /// <summary>
        /// Deletes every pair time equal to either of the two bound values.
        /// </summary>
        public static string SQLClearDateRange() { return "DELETE FROM PairTimes WHERE SyncTime=? OR SyncTime=?"; }
        public static string SQLSelectEntries() { return "SELECT Path, Created, Modified, ServerModified, Type FROM Items WHERE PairKey=?"; }
        public static string SQLSelectTimestamp() { return "SELECT SyncTime FROM PairTimes WHERE PairKey=?"; }
        public static string SQLUpdateTimestamp() { return "UPDATE PairTimes SET SyncTime=? WHERE PairKey=?"; }
        public static string SQLInsertTimestamp() { return "INSERT INTO PairTimes (PairKey, SyncTime) VALUES (?, ?)"; }
        /// <summary>
        /// In the WHERE clause Path comes before PairKey, while SQLInsertRecord puts PairKey last;
        /// each command needs its own binding order.
        /// </summary>
        public static string SQLUpdateRecord() { return "UPDATE Items SET Created=?, Modified=?, ServerModified=?, Type=? WHERE Path=? AND PairKey=?"; }
        public static string SQLInsertRecord() { return "INSERT INTO Items (Path, Created, Modified, ServerModified, Type, PairKey) VALUES (?, ?, ?, ?, ?, ?)"; }
        public static string SQLDeleteRecord() { return "DELETE FROM Items WHERE Path=? AND PairKey=?"; }
        public static string ColumnPath() { return "Path"; }
        public static string ColumnCreated() { return "Created"; }
        public static string ColumnModified() { return "Modified"; }
        public static string ColumnServerModified() { return "ServerModified"; }
        /// <summary>
        /// The etag column is the one named Type in the Items table.
        /// </summary>
        public static string ColumnEtag() { return "Type"; }
        public static string ColumnTimestamp() { return "SyncTime"; }
        public static string FileMarker() { return "/"; }
        public static string EscapedFileMarker() { return "\\"; }
        public static string FolderMarker() { return ""; }

        // Text for people
        public static string ErrorClearDateRange() { return "ErrorClearDateRange "; }
        /// <summary>
        /// These error prefixes end with a space so that the detail appended after them stays
        /// separate; the two separators below have a space on both sides.
        /// </summary>
        public static string ErrorLoadEntries() { return "ErrorLoadEntries "; }
        public static string ErrorLoadTimestamp() { return "ErrorLoadTimestamp "; }
        public static string ErrorInsert() { return "ErrorInsert "; }
        public static string ErrorUpdate() { return "ErrorUpdate "; }
        public static string ErrorUpdateRecordAt() { return "ErrorUpdateRecordAt "; }
        public static string ErrorDelete() { return "ErrorDelete "; }
        public static string ErrorGetTimestamp() { return "ErrorGetTimestamp "; }
        public static string ErrorSeparator() { return " ErrorSeparator "; }
        public static string ErrorRecordSeparator() { return " ErrorRecordSeparator "; }
        /// <summary>
        /// Each placeholder string begins with the member's name and carries one {n} per argument.
        /// For example, string.Format(v(), a, b, c) gives "v a b c"; passing fewer arguments than
        /// the placeholders makes string.Format throw FormatException.
        /// </summary>
        public static string s() { return "s {0} {1}"; }
        public static string T() { return "T"; }
        public static string U() { return "U {0}"; }
        public static string u() { return "u"; }
        public static string v() { return "v {0} {1} {2}"; }
        public static string w() { return "w {0} {1}"; }
        public static string X() { return "X {0} {1}"; }
        public static string x() { return "x {0} {1}"; }
        public static string Y() { return "Y {0} {1}"; }
        public static string y() { return "y {0} {1}"; }
        public static string Z() { return "Z {0} {1}"; }
        public static string aA() { return "aA {0} {1}"; }
        public static string aa() { return "aa"; }
        public static string aB() { return "aB"; }
        public static string ab() { return "ab"; }
        public static string aC() { return "aC"; }
        public static string ac() { return "ac {0}"; }
        public static string aD() { return "aD {0} {1}"; }
        public static string ad() { return "ad {0} {1} {2}"; }
        public static string aE() { return "aE {0} {1}"; }
        public static string ae() { return "ae {0} {1}"; }
        public static string aF() { return "aF {0} {1}"; }
        public static string af() { return "af {0} {1}"; }
        public static string aG() { return "aG"; }
        public static string ag() { return "ag {0} {1}"; }
        public static string aH() { return "aH {0} {1} {2} {3}"; }
        public static string ah() { return "ah"; }
        /// <summary>
        /// Starts with a space, unlike its neighbours.
        /// </summary>
        public static string aI() { return " aI"; }
        public static string ai() { return "ai {0}"; }
        public static string aJ() { return "aJ {0}"; }
        public static string aj() { return "aj {0}"; }
        public static string aL() { return "aL {0} {1}"; }
        public static string al() { return "al {0} {1}"; }
        public static string aM() { return "aM {0} {1}"; }
        public static string am() { return "am {0} {1}"; }
        public static string aO() { return "aO {0} {1}"; }

        // Licensing
        public static string SystemInfo() { return "SystemInfo"; }
        /// <summary>
        /// As with the other text members, the count of {n} sets how many arguments string.Format
        /// needs: TrialKeyReceived needs two and TrialKeyInvalid needs three.
        /// </summary>
        public static string TrialKeyRequestFailed() { return "TrialKeyRequestFailed {0}"; }
        public static string TrialAlreadyUsed() { return "TrialAlreadyUsed {0}"; }
        public static string TrialNotAvailable() { return "TrialNotAvailable {0}"; }
        public static string TrialKeyReceived() { return "TrialKeyReceived {0} {1}"; }
        public static string TrialKeyValidationFailed() { return "TrialKeyValidationFailed {0}"; }
        public static string TrialKeyInvalid() { return "TrialKeyInvalid {0} {1} {2}"; }
        public static string LicenseValidationFailed() { return "LicenseValidationFailed"; }
        public static string LicenseServerCheckFailed() { return "LicenseServerCheckFailed"; }
        public static string ReleasingActivation() { return "ReleasingActivation {0} {1}"; }
        public static string ReleaseInfoFormat() { return "ReleaseInfoFormat {0}"; }
        public static string ActivationAlreadyReleased() { return "ActivationAlreadyReleased {0}"; }
        public static string ReleaseActivationFailed() { return "ReleaseActivationFailed {0}"; }
    }
}
