/*
 * Defines a modal WinForms dialog that exposes account settings, a read-only account id and an
 * authorization flag.
 */
using System.Windows.Forms;

using TorbeRo.Box.Engine;

public interface IAccountEditor
{
    SolleToAccountSettings AccountSettings { get; set; }
    string AccountId { get; }
    bool IsAuthorized { get; set; }
    DialogResult ShowDialog(IWin32Window owner);
}
