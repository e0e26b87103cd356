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

public delegate void ApplySettingsHandler(Settings settings, string value1, string value2, string value3, string value4, string value5, bool? flag);

public delegate Settings ReadSettingsHandler(XmlNode node, string name);
