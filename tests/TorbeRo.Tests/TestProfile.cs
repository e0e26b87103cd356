using System;
using System.IO;
using System.Reflection;
using TorbeRo.Box.Engine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorbeRo.Tests
{
    /// <summary>
    /// A fresh temporary user profile (home and application data) for the settings the program keeps in statics.
    /// </summary>
    public sealed class TestProfile : IDisposable
    {
        public string Root { get; }

        private static string s_root;

        public TestProfile()
        {
            Root = s_root = Path.Combine(Path.GetTempPath(), "torbero-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("HOME", Root);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
            Reset();
        }

        public static void Reset()
        {
            foreach (var name in new[] { "m_registeredAccounts", "m_accountsSettingsFullPath", "m_productSettingsFullPath",
                "m_databaseFullPath", "m_licenseSettingsFullPath", "m_allUserSettingsFolder", "m_localUserSettingsFolder",
                "m_certificateExceptionsFullPath", "m_instance" })
                typeof(ProductSettings).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            // The all-users folder (license.xml) is not under HOME on Mono: keep it in the profile too.
            typeof(ProductSettings).GetField("m_allUserSettingsFolder", BindingFlags.Static | BindingFlags.NonPublic)
                .SetValue(null, s_root == null ? null : Path.Combine(s_root, "AllUsers"));
            typeof(LicenseSettings).GetField("s_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            // No log file of an earlier profile: a test that logs to a file sets its folder.
            Diagnostics.SetLogPath(null);
        }

        public void Dispose()
        {
            s_root = null;
            Reset();
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
