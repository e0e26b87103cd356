/*
 * Wraps one account as a combo-box entry; ToString returns the display name, so that name is the
 * text the list shows.
 */
using TorbeRo.Box.Engine;

namespace TorbeRo.Box.TrayApp.Controls
{
    [System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")] 
    public class AccountComboBoxItem
    {
        private SolleToAccountSettings m_accountSettings;
        private string m_displayName;

        public override string ToString()
        {
            return m_displayName;
        }

        public string AccountID
        {
            get
            {
                if(m_accountSettings != null)
                    return m_accountSettings.Settings.ID;
                return string.Empty;
            }
        }

        public SolleToAccountSettings AccountSettings
        {
            get { return m_accountSettings;  }
        }

        /// <summary>
        /// accountSettings must not be null, because its Settings.Name is read to become the
        /// display text.
        /// </summary>
        public AccountComboBoxItem(SolleToAccountSettings accountSettings)
        {
            m_accountSettings = accountSettings;
            m_displayName = accountSettings.Settings.Name;
        }

        /// <summary>
        /// Builds a name-only entry with no settings, so AccountSettings is null and AccountID
        /// returns an empty string.
        /// </summary>
        public AccountComboBoxItem(string displayName)
        {
            m_displayName = displayName;
        }        
        
    }
}
