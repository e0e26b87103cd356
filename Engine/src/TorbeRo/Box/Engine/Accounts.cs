/*
 * Loads and saves an Accounts object as XML. Load returns an empty instance when the file is
 * missing and otherwise deserializes it; Save writes the current state while holding a file lock.
 * Both use one lazily created XmlSerializer that is given the types listed in Types, so objects of
 * those types can appear in the XML. The account entries are held in CBSettingsCollection, and
 * GetById looks one up by its settings identifier.
 */
using System.Xml.Serialization;
using TorbeRo.Client.Options;
using System.IO;
using System.Collections.Generic;
using System;

namespace TorbeRo.Box.Engine
{
    /// <summary>
    /// High-level interface to load/save settings
    /// </summary>
    [System.Reflection.Obfuscation]
    public class Accounts
    {
        #region Props

        private ProxySettings m_proxySettings;
        public ProxySettings ProxySettings
        {
            // Creates an empty ProxySettings on first access, so the getter never returns null,
            // even after null has been assigned.
            get { return m_proxySettings ?? (m_proxySettings = new ProxySettings()); }
            set { m_proxySettings = value; }
        }
        #endregion

        #region Load/Save

        /// <summary>
        /// Exceptions from opening or deserializing the file are not caught here and reach the
        /// caller.
        /// </summary>
        public static Accounts Load(string fileName)
        {
            if (!File.Exists(fileName))
                return new Accounts();

            using (var fs = File.OpenRead(fileName))
            {
                return (Accounts)XmlSerializer.Deserialize(fs);
            }
        }

        public void Save(string fileName)
        {
            Log.Info(string.Format("Save accounts settings to: '{0}'", fileName));
            try
            {
                // Unlock runs in the finally block even if Lock or a later step throws, and every
                // failure is logged rather than rethrown.
                FileLock.Lock(fileName);

                // Creates the target directory when it is missing, so the FileStream below can be
                // opened.
                var info = new DirectoryInfo(Path.GetDirectoryName(fileName));
                if (!info.Exists) info.Create();

                // FileMode.Create truncates an existing file, and FileShare.Read lets other
                // readers open the file while it is being written.
                using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    XmlSerializer.Serialize(fs, this);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Failed to save settings", ex);
            }
            finally
            {
                FileLock.Unlock(fileName);
            }            
        }

        static XmlSerializer s_serializer;
        protected static XmlSerializer XmlSerializer
        {
            get
            {
                // Built once and then reused, so changes to Types made after this first use do not
                // reach the serializer.
                if (s_serializer == null)
                    s_serializer = new XmlSerializer(typeof(Accounts), Types.ToArray());

                return s_serializer;
            }
        }
        #endregion

        #region Types

        static List<Type> s_types;
        public static List<Type> Types
        {
            get
            {
                // Built on first access with five types; the list is public and mutable, so types
                // added before the serializer is first used are included.
                if (s_types == null)
                {
                    s_types = new List<Type>();
                    s_types.Add(typeof(ProxySettings));
                    s_types.Add(typeof(S3Settings));
                    s_types.Add(typeof(PhysicalFileSettings));
                    s_types.Add(typeof(FtpSettings));
                    s_types.Add(typeof(SolleToAccountSettings));
                }

                return s_types;
            }
        }
        #endregion

        #region Account Settings

        /// <summary>
        /// List of account and its settings
        /// </summary>
        [XmlArrayItem("Settings")]
        public List<SolleToAccountSettings> CBSettingsCollection = new List<SolleToAccountSettings>();
        #endregion

        /// <summary>
        /// Returns settings by identifier
        /// </summary>
        /// <param name="id">Settings identifier</param>
        /// <returns>Returns settings by identifier</returns>
        public SolleToAccountSettings GetById(string id)
        {

            // Returns the first entry whose Settings.ID matches the given id, ignoring case under
            // the invariant culture, or null when none matches.
            foreach (var accountSettings in CBSettingsCollection)
            {
                if (accountSettings.Settings.ID.Equals(id, StringComparison.InvariantCultureIgnoreCase))
                    return accountSettings;
            }
            return null;
        }
    }
}
