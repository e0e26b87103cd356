/*
 * Declares an options-dialog contract and two delegate shapes: one applies account settings with
 * keys and endpoints, one reads Settings from an XML node and a master password.
 */
using System.Windows.Forms;
using System.Xml;

using TorbeRo.Client.Options;

public interface IOptionsEditor
{
    bool IsEnabled { get; set; }
    string Title { get; }
    string Description { get; }
    DialogResult ShowDialog(IWin32Window owner);
}

public delegate void ApplySettingsHandler(Settings accountSettings, string accessKey, string secretKey, string servicePoint, string authService, string rackspaceAccountType, bool? useSSL);

public delegate Settings ReadSettingsHandler(XmlNode xmlNode, string masterPassword);
