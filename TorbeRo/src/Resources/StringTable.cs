/*
 * Each member returns a fixed string, so calls have no side effects and give the same value every
 * time; callers pass the text to resource lookups, string.Format, Regex and Path calls.
 */
namespace Resources
{
    /// <summary>
    /// The tray application's string table. Members whose value a resx key, a control name, a font, a reflected
    /// field name, a file name or a pattern needs return that value; members that only carry text for people
    /// return a neutral placeholder built from the member's name.
    /// </summary>
    public static class StringTable
    {
        public static string GetString0() { return "GetString0"; }
        /// <summary>
        /// GetString1 to GetString11 spell the member names of a logging-options form's controls.
        /// </summary>
        public static string GetString1() { return "lblDescription"; }
        public static string GetString2() { return "line"; }
        public static string GetString3() { return "panel"; }
        public static string GetString4() { return "topPanel"; }
        public static string GetString5() { return "btnPath"; }
        public static string GetString6() { return "lnkViewLog"; }
        public static string GetString7() { return "lblPath"; }
        public static string GetString8() { return "txtPath"; }
        public static string GetString9() { return "cbxLogLevel"; }
        public static string GetString10() { return "lblLogLevel"; }
        public static string GetString11() { return "folderBrowserDialog"; }
        public static string GetString12() { return "LoggingOptions"; }
        /// <summary>
        /// "$this" is the prefix WinForms designer resources use for properties of the form itself,
        /// as in $this.Text.
        /// </summary>
        public static string GetString13() { return "$this"; }
        /// <summary>
        /// Carries {0} and {1}, so string.Format needs at least two arguments or it throws
        /// FormatException.
        /// </summary>
        public static string GetString27() { return "GetString27 {0} {1}"; }
        public static string GetString28() { return "GetString28"; }
        /// <summary>
        /// Three periods, not a single ellipsis character.
        /// </summary>
        public static string GetString29() { return "..."; }
        public static string GetString30() { return "text"; }
        public static string GetString31() { return "added"; }
        public static string GetString32() { return "UpdateIcon"; }
        public static string GetString33() { return "GetString33"; }
        public static string GetString34() { return "GetString34"; }
        public static string GetString35() { return "GetString35"; }
        public static string GetString36() { return "GetString36"; }
        public static string GetString37() { return "GetString37"; }
        public static string GetString38() { return "GetString38"; }
        public static string GetString39() { return "GetString39"; }
        public static string GetString40() { return "GetString40"; }
        public static string GetString41() { return "GetString41"; }
        public static string GetString42() { return "GetString42"; }
        public static string GetString43() { return "GetString43"; }
        public static string GetString44() { return "globalQueryButton"; }
        public static string GetString45() { return "GetString45"; }
        public static string GetString46() { return "queryListView"; }
        public static string GetString47() { return "GetString47"; }
        public static string GetString48() { return "GetString48"; }
        public static string GetString49() { return "GetString49"; }
        public static string GetString50() { return "GetString50"; }
        public static string GetString51() { return "localQuery1Button"; }
        public static string GetString52() { return "GetString52"; }
        public static string GetString53() { return "localQuery2Button"; }
        public static string GetString54() { return "GetString54"; }
        public static string GetString55() { return "localListView"; }
        public static string GetString56() { return "GetString56"; }
        public static string GetString57() { return "localQuery3Button"; }
        public static string GetString58() { return "GetString58"; }
        public static string GetString59() { return "resultLabel"; }
        public static string GetString60() { return "GetString60"; }
        public static string GetString61() { return "summaryLabel"; }
        public static string GetString62() { return "GetString62"; }
        /// <summary>
        /// A font family name, and the only member here that names a font.
        /// </summary>
        public static string GetString63() { return "Microsoft Sans Serif"; }
        public static string GetString64() { return "resultCaptionLabel"; }
        public static string GetString65() { return "GetString65"; }
        public static string GetString66() { return "summaryCaptionLabel"; }
        public static string GetString67() { return "GetString67"; }
        public static string GetString68() { return "timer1CaptionLabel"; }
        public static string GetString69() { return "GetString69"; }
        public static string GetString70() { return "timer1Label"; }
        public static string GetString71() { return "timer3CaptionLabel"; }
        public static string GetString72() { return "GetString72"; }
        public static string GetString73() { return "timer3Label"; }
        public static string GetString74() { return "timer4CaptionLabel"; }
        public static string GetString75() { return "GetString75"; }
        public static string GetString76() { return "timer2CaptionLabel"; }
        public static string GetString77() { return "GetString77"; }
        public static string GetString78() { return "timer4Label"; }
        public static string GetString79() { return "timer2Label"; }
        public static string GetString80() { return "accountLabel"; }
        public static string GetString81() { return "GetString81"; }
        public static string GetString82() { return "countersLabel"; }
        public static string GetString83() { return "cleanQueryButton"; }
        public static string GetString84() { return "GetString84"; }
        public static string GetString85() { return "TestForm"; }
        public static string GetString86() { return "GetString86"; }
        /// <summary>
        /// Program.Main formats this with the product name and version for its first log line.
        /// </summary>
        public static string GetString87() { return "GetString87 {0} {1}"; }
        /// <summary>
        /// The separator Program.Main puts between product ID and user name in the single-instance
        /// lock name; for example, product ID P and user u give P_u.
        /// </summary>
        public static string GetString88() { return "_"; }
        public static string GetString89() { return "GetString89"; }
        /// <summary>
        /// Program.Main compares the tray context's Tag to this value and exits with code 1 on a
        /// match, so the two must stay equal.
        /// </summary>
        public static string GetString90() { return "GetString90"; }
        public static string GetString91() { return "GetString91"; }
        public static string GetString92() { return "GetString92"; }
        public static string GetString93() { return "GetString93"; }
        public static string GetString94() { return "GetString94"; }
        /// <summary>
        /// The suffix of the temp file IssueReporter zips logs into; LogPaths.CreateTempFile
        /// prepends a GUID and a dash.
        /// </summary>
        public static string GetString115() { return "logs.zip"; }
        /// <summary>
        /// Filled with the contact email when the report service returns false.
        /// </summary>
        public static string GetString116() { return "GetString116 {0}"; }
        /// <summary>
        /// Prefixes the exception message logged when the report worker fails; it has no separator,
        /// so the message follows directly.
        /// </summary>
        public static string GetString117() { return "GetString117"; }
        public static string GetString118() { return "GetString118"; }
        /// <summary>
        /// Takes the pair's account ID and name when GetAccountIcon finds no account settings.
        /// </summary>
        public static string GetString119() { return "GetString119 {0} {1}"; }
        /// <summary>
        /// Formats ShortenPath's result from the trimmed root and last folder name; with this value
        /// C:\a\b\c gives "GetString120 C: c".
        /// </summary>
        public static string GetString120() { return "GetString120 {0} {1}"; }
        /// <summary>
        /// A single backslash; ShortenPath appends it so GetDirectoryName returns the full path
        /// instead of its parent.
        /// </summary>
        public static string GetString121() { return "\\"; }
        public static string GetString122() { return "GetString122"; }
        /// <summary>
        /// GetString123 to GetString130 are the XML element names whose contents RedactSecrets
        /// masks; a name dropped here stays readable in redacted text.
        /// </summary>
        public static string GetString123() { return "AWSSecret"; }
        public static string GetString124() { return "AWSKey"; }
        public static string GetString125() { return "Password"; }
        public static string GetString126() { return "ActivateKey"; }
        public static string GetString127() { return "LicenseKey"; }
        public static string GetString128() { return "TrialKey"; }
        public static string GetString129() { return "HashCode"; }
        public static string GetString130() { return "MasterPassword"; }
        /// <summary>
        /// Regex template: {0} is an element name, and the match is the text between &lt;name&gt;
        /// and &lt;/name&gt; up to the next '&lt;'. Since it goes through string.Format, any
        /// literal brace added here would have to be doubled.
        /// </summary>
        public static string GetString131() { return "(?<=<{0}>)[^<]*(?=</{0}>)"; }
        /// <summary>
        /// Replacement text for each match; it contains no $, so Regex.Replace inserts it
        /// literally.
        /// </summary>
        public static string GetString132() { return "***"; }
        /// <summary>
        /// GetString133 to GetString140 are the action texts from GetActionText, GetString140 being
        /// the fallback for unlisted actions.
        /// </summary>
        public static string GetString133() { return "GetString133"; }
        public static string GetString134() { return "GetString134"; }
        public static string GetString135() { return "GetString135"; }
        public static string GetString136() { return "GetString136"; }
        public static string GetString137() { return "GetString137"; }
        public static string GetString138() { return "GetString138"; }
        public static string GetString139() { return "GetString139"; }
        public static string GetString140() { return "GetString140"; }
        /// <summary>
        /// Formatted with the path OpenPathAsync failed to open.
        /// </summary>
        public static string GetString141() { return "GetString141 {0}"; }
    }
}
