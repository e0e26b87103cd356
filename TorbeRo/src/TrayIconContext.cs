/*
 * The tray state for a registered licence works like the trial state, showing the menu, animating
 * and starting sync on Enter. It shows the Release item instead of Activation and hides it again
 * when left.
 */
using TorbeRo.Base;
using TorbeRo.Box.Engine;
using Resources;
using System.Windows.Forms;
using TorbeRo.Client;

public class TrayIconContext : TrayIconBase
{
    public TrayIconContext(TrayApplicationContext host) : base(host)
    {
    }
    public override void Enter()
    {
        base.Enter();
        Animator.SetAnimating(true);
        Host.ReleaseItem.Visible = true;
        TrayIcon.ContextMenuStrip = TrayMenu;
        if (Host.IsFirstRun)
            Host.BeginNotifications(true);
        Host.StartSync(false);
        if (Host.NoAccountsRegistered)
            Host.ShowOptionsFirstRun();
    }
    public override bool TryLeave()
    {
        Host.Animator.SetAnimating(false);
        Host.ReleaseItem.Visible = false;
        return base.TryLeave();
    }
}
