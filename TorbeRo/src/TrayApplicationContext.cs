using System;
using System.IO;
using System.Windows.Forms;
using TorbeRo.Box.Engine;
using TorbeRo.Box.TrayApp.Dialogs;
using Strings = TorbeRo.Box.TrayApp.Properties.Resources;

/// <summary>
/// The tray application: the icon, its menu and animation, the licence state the icon is in, and the sync engine.
/// </summary>
public class TrayApplicationContext : ApplicationContext
{
    private const int BalloonTimeout = 5000;

    public NotifyIcon TrayIcon;
    public ContextMenuStrip TrayMenu;
    public IconAnimator Animator;
    public ToolStripMenuItem ActivationItem;
    public ToolStripMenuItem ReleaseItem;
    public UnregisteredForm UnregisteredWindow;
    public bool LicenseReleaseCancelled;
    public bool IsFirstRun;

    private readonly TrayIconContext m_registeredState;
    private readonly StatusTrayIcon m_trialState;
    private readonly WindowTrayIcon m_windowState;
    private readonly DisabledTrayIcon m_disabledState;
    private readonly SecondaryTrayContext m_startState;
    private readonly Control m_invoker;
    private TrayIconBase m_state;
    private SyncManager m_syncManager;

    public TrayApplicationContext()
    {
        IsFirstRun = !File.Exists(ProductSettings.ProductSettingsFullPath);
        m_invoker = new Control();
        m_invoker.CreateControl();

        TrayIcon = new NotifyIcon();
        TrayMenu = BuildMenu();
        Animator = new IconAnimator(TrayIcon);

        m_registeredState = new TrayIconContext(this);
        m_trialState = new StatusTrayIcon(this);
        m_windowState = new WindowTrayIcon(this);
        m_disabledState = new DisabledTrayIcon(this);
        m_startState = new SecondaryTrayContext(this);
        m_state = m_startState;
        TrayIcon.MouseClick += delegate(object sender, MouseEventArgs e) { m_state.OnTrayClick(sender, e); };

        if (DateTime.Now > LicenseInfo.GetBetaDeadline())
        {
            MessageBox.Show(Strings.strBetaExpiredMessage, ProductSettings.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            Tag = Resources.StringTable.GetString90();
            return;
        }

        TrayIcon.Visible = true;
        EnterLicenseState();
    }

    /// <summary>
    /// The state the licence allows: registered, trial, or the licence window until it is closed.
    /// </summary>
    public TrayIconBase State
    {
        get { return m_state; }
    }

    public SyncManager SyncManager
    {
        get { return m_syncManager; }
    }

    public bool NoAccountsRegistered
    {
        get { return ProductSettings.RegisteredAccounts.CBSettingsCollection.Count == 0; }
    }

    public void EnterLicenseState()
    {
        if (LicenseChecker<LicenseInfo>.IsRegistered())
        {
            SetState(m_registeredState);
        }
        else if (LicenseChecker<LicenseInfo>.GetLicenseStatus() == LicenseState.ActiveTrial)
        {
            SetState(m_trialState);
        }
        else if (SetState(m_windowState))
        {
            ShowUnregisteredWindow();
        }
    }

    public bool SetState(TrayIconBase state)
    {
        if (m_state == state) return true;
        if (!m_state.TryLeave()) return false;
        m_state = state;
        state.Enter();
        state.OnStart();
        return true;
    }

    public void BeginNotifications(bool show)
    {
        IsFirstRun = false;
        if (show)
            TrayIcon.ShowBalloonTip(BalloonTimeout, ProductSettings.ProductName, TrayIcon.Text, ToolTipIcon.Info);
    }

    /// <summary>
    /// Creates the sync engine on the first call (it syncs at once and then every sync period) and shows its
    /// progress in the icon and its tooltip; later calls make it re-read the settings when <paramref name="restart"/>,
    /// or when its timer was stopped (a released licence).
    /// </summary>
    public void StartSync(bool restart)
    {
        if (m_syncManager != null)
        {
            if (restart || !m_syncManager.SyncTimer.IsRunning) m_syncManager.StartSync();
            return;
        }
        m_syncManager = new SyncManager(ProductSettings.Instance, ProductSettings.RegisteredAccounts);
        m_syncManager.AddSyncStarted(new EventHandler<EventArgs>(OnSyncStarted));
        m_syncManager.AddSyncResultReported(new EventHandler<TransferProgressEventArgs>(OnSyncResult));
        m_syncManager.AddItemProcessed(new EventHandler<TransferProgressEventArgs>(OnItemProcessed));
    }

    public void ShowOptionsFirstRun()
    {
        ShowOptions(OptionsDialog.OptionsPage.Accounts);
    }

    /// <summary>
    /// A click on the icon pauses or resumes syncing (the sync type of the common options).
    /// </summary>
    public void ToggleSyncType(object sender, EventArgs e)
    {
        CommonOptions options = ProductSettings.Instance.CommonOptions;
        options.SyncType = options.SyncType == ManualAuto.auto ? ManualAuto.manual : ManualAuto.auto;
        ProductSettings.Save();
        if (m_syncManager != null && m_syncManager.SyncMode != options.SyncType)
            m_syncManager.ToggleSyncMode();
        m_state.UpdateIcon();
        m_state.SetTooltip(null);
    }

    public void Exit()
    {
        if (m_syncManager != null)
            m_syncManager.SyncTimer.Stop();
        Animator.SetAnimating(false);
        TrayIcon.Visible = false;
        ExitThread();
    }

    private ContextMenuStrip BuildMenu()
    {
        var menu = new ContextMenuStrip();
        var help = new ToolStripMenuItem(Strings.strHelpMenuItem);
        ActivationItem = new ToolStripMenuItem(Strings.strProductActivationMenuItemText, null, OnActivation) { Visible = false };
        ReleaseItem = new ToolStripMenuItem(Strings.strReleaseLicenseMenuItemText, null, OnRelease) { Visible = false };
        help.DropDownItems.Add(new ToolStripMenuItem(Strings.strDiagnosticMenuItemText, null, OnDiagnostic));
        help.DropDownItems.Add(ActivationItem);
        help.DropDownItems.Add(ReleaseItem);
        help.DropDownItems.Add(new ToolStripMenuItem(Strings.strAboutMenuItemText, null, OnAbout));
        menu.Items.Add(new ToolStripMenuItem(Strings.strOptionsMenuItemText, null, delegate { ShowOptions(OptionsDialog.OptionsPage.Accounts); }));
        menu.Items.Add(help);
        menu.Items.Add(new ToolStripSeparator());
        menu.Items.Add(new ToolStripMenuItem(Strings.strExitMenuItemText, null, delegate { Exit(); }));
        return menu;
    }

    private void ShowOptions(OptionsDialog.OptionsPage page)
    {
        using (var dialog = new OptionsDialog())
        {
            dialog.SelectPage(page);
            dialog.ShowDialog();
        }
        m_state.UpdateIcon();
        m_state.SetTooltip(null);
    }

    private void OnDiagnostic(object sender, EventArgs e)
    {
        Diagnostic.ShowDiagnostic(null);
    }

    private void OnAbout(object sender, EventArgs e)
    {
        using (var about = new About())
            about.ShowDialog();
    }

    private void OnActivation(object sender, EventArgs e)
    {
        if (SetState(m_windowState))
            ShowUnregisteredWindow();
    }

    /// <summary>
    /// Shows the licence window modally, as it closes itself by setting DialogResult, from the message loop
    /// (which does not run yet when the program starts in this state).
    /// </summary>
    private void ShowUnregisteredWindow()
    {
        UnregisteredForm window = UnregisteredWindow = new UnregisteredForm();
        window.FormClosed += OnUnregisteredWindowClosed;
        m_invoker.BeginInvoke((MethodInvoker)delegate
        {
            using (window)
                window.ShowDialog();
        });
    }

    private void OnUnregisteredWindowClosed(object sender, FormClosedEventArgs e)
    {
        UnregisteredWindow = null;
        if (LicenseChecker<LicenseInfo>.IsRegistered() || LicenseChecker<LicenseInfo>.GetLicenseStatus() == LicenseState.ActiveTrial)
            EnterLicenseState();
        else
            Exit();
    }

    /// <summary>
    /// Gives the licence back to the vendor; the icon is disabled meanwhile. Released, the program goes on to the
    /// state the licence then allows (syncing stops without one); refused, it says so and goes back.
    /// </summary>
    private void OnRelease(object sender, EventArgs e)
    {
        TrayIconBase previous = m_state;
        LicenseReleaseCancelled = false;
        if (!SetState(m_disabledState)) return;
        ActivationResult result;
        try
        {
            result = LicenseChecker<LicenseInfo>.GetInstance().ReleaseActivation();
        }
        catch (Exception ex)
        {
            Log.Error(ex.Message, ex);
            result = ActivationResult.Refused;
        }
        if (result == ActivationResult.Success || result == ActivationResult.NotActivated)
        {
            // The release is over: the disabled icon gives way to the state the licence now allows.
            LicenseReleaseCancelled = true;
            EnterLicenseState();
            if (m_state == m_windowState && m_syncManager != null)
                m_syncManager.SyncTimer.Stop();
            return;
        }
        MessageBox.Show(Strings.strErrorReleaseLicense, ProductSettings.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        LicenseReleaseCancelled = true;
        SetState(previous);
    }

    private void OnSyncStarted(object sender, EventArgs e)
    {
        RunOnUiThread(delegate { Animator.SetAnimating(true); });
    }

    private void OnSyncResult(object sender, TransferProgressEventArgs e)
    {
        string message = e.GetProgress().Message;
        RunOnUiThread(delegate
        {
            Animator.SetAnimating(false);
            m_state.SetTooltip(message);
        });
    }

    private void OnItemProcessed(object sender, TransferProgressEventArgs e)
    {
        SyncRequest item = e.GetProgress().Item;
        if (item == null) return;
        string path = item.StoragePath;
        RunOnUiThread(delegate { m_state.SetTooltip(path); });
    }

    private void RunOnUiThread(MethodInvoker action)
    {
        if (m_invoker.IsDisposed) return;
        if (m_invoker.InvokeRequired)
            m_invoker.BeginInvoke(action);
        else
            action();
    }
}
