/*
 * Subclasses TrayIconBase, passing the host context to its constructor unchanged.
 */
using TorbeRo.Box.Engine;
using System.Windows.Forms;

class SecondaryTrayContext : TrayIconBase
{
    public SecondaryTrayContext(TrayApplicationContext host) : base(host)
    {
    }
}
