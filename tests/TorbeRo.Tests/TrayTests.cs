/*
 * Runs the tray program inside the test process and drives it through its Windows Forms message
 * loop. Each test works in a fresh TestProfile, either directly or through
 * LicensingTests.WithStandIn, so settings saved by one test are not seen by the next. Dialogs the
 * program opens modally are answered by a UiScript built before the action that opens them. Pump
 * keeps the message loop turning while the test waits for an event, an animation or a sync to
 * finish.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TorbeRo.Box.Engine;
using TorbeRo.Box.TrayApp.Dialogs;
using TorbeRo.Client.Options;
using Xunit;
using Strings = TorbeRo.Box.TrayApp.Properties.Resources;

namespace TorbeRo.Tests
{
    public class TrayTests
    {
        /// <summary>
        /// Polls done until it is true, with a message loop turn and a 20 ms sleep between polls.
        /// The default of 60 s allows about 3000 rounds. The deadline is checked before each turn,
        /// so a condition that never comes true fails the test with "timed out" instead of hanging
        /// it.
        /// </summary>
        private static void Pump(Func<bool> done, int seconds = 60)
        {
            DateTime deadline = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                Assert.True(DateTime.Now < deadline, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Main is invoked in this process. Its first visible form triggers the UiScript step,
        /// which starts a second copy of the program and then closes that form.
        /// </summary>
        [Fact]
        public void ProgramStopsAtTheBetaGateAndASecondStartExitsAtOnce()
        {
            using (new TestProfile())
            {
                int secondExit = -1;
                using (var ui = new UiScript().On<Form>(box =>
                {
                    // The assembly path is wrapped in quotes so that a temporary path containing
                    // spaces still reaches mono as one argument.
                    var start = new ProcessStartInfo("mono", "\"" + typeof(TrayApplicationContext).Assembly.Location + "\"") { UseShellExecute = false };
                    using (Process second = Process.Start(start))
                    {
                        // After 30 s the second process is killed. secondExit then stays at -1,
                        // and the check below fails.
                        if (second.WaitForExit(30000))
                            secondExit = second.ExitCode;
                        else
                            second.Kill();
                    }
                    // Closing the form lets Main go on and return.
                    box.Close();
                }))
                {
                    // Program's Main is non-public and takes no arguments, so it is found by
                    // reflection and invoked with a null argument list. Its boxed int result is
                    // what the check compares.
                    MethodInfo main = typeof(TrayApplicationContext).Assembly.GetType("Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
                    Assert.Equal(1, main.Invoke(null, null));
                    // Done is true only if the form actually appeared and its step was taken.
                    Assert.True(ui.Done);
                }
                Assert.Equal(1, secondExit);
            }
        }

        [Fact]
        public void TrayStatesSetIconTooltipAndMenuAnimateDuringASyncReleaseIsRefusedAndExitEnds()
        {
            LicensingTests.WithStandIn(reports =>
            {
                // UiScript steps are taken strictly in order: a message box, then the options,
                // diagnostic and about dialogs, then a message box. The last of these answers the
                // release item, and closing it rather than confirming is what makes the release
                // count as cancelled.
                using (var moto = new MotoServer())
                using (var ui = new UiScript().CloseMessageBox().On<OptionsDialog>(f => f.Close()).On<Diagnostic>(f => f.Close())
                    .On<About>(f => f.Close()).CloseMessageBox())
                {
                    moto.CreateBucket("box");
                    S3Settings account = moto.Account();
                    // The account and the pair are saved before the context is created, so the
                    // context finds one pair, Docs, whose cloud folder is "Docs" in Base64.
                    ProductSettings.RegisteredAccounts.CBSettingsCollection.Add(new SolleToAccountSettings { Settings = account, BucketName = "box" });
                    string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
                    ProductSettings.Instance.PairSettings.Add(new PairSettings { Active = true, Name = "Docs", LocalFolder = root, CloudFolder = StringCodec.EncodeBase64("Docs"), AccountID = new Guid(account.ID) });
                    ProductSettings.Save();

                    var context = new TrayApplicationContext();
                    Assert.Equal(Resources.StringTable.GetString90(), context.Tag);
                    // The icon stays hidden until a state is set.
                    Assert.False(context.TrayIcon.Visible);

                    Assert.True(context.SetState(new TrayIconContext(context)));
                    string tooltip = string.Format(Resources.StringTable.GetString27(), ProductSettings.ProductName, ProductSettings.Version);
                    Assert.Equal(tooltip, context.TrayIcon.Text);
                    Assert.Same(context.TrayMenu, context.TrayIcon.ContextMenuStrip);
                    // The menu reads Options, Help, a separator with empty text, and Exit. The
                    // indices 1 and 3 used below depend on this order.
                    Assert.Equal(new[] { Strings.strOptionsMenuItemText, Strings.strHelpMenuItem, "", Strings.strExitMenuItemText }, context.TrayMenu.Items.Cast<ToolStripItem>().Select(i => i.Text));
                    var help = (ToolStripMenuItem)context.TrayMenu.Items[1];
                    Assert.Equal(new[] { Strings.strDiagnosticMenuItemText, Strings.strProductActivationMenuItemText, Strings.strReleaseLicenseMenuItemText, Strings.strAboutMenuItemText },
                        help.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
                    // The registered state offers the release item and hides activation.
                    // StatusTrayIcon reverses both, as checked further down.
                    Assert.True(context.ReleaseItem.Available);
                    Assert.False(context.ActivationItem.Available);
                    // Entering a state starts the animation. It stops on its own, so the test
                    // waits for that before starting a sync.
                    Assert.True(context.Animator.IsAnimating);
                    Pump(() => !context.Animator.IsAnimating);

                    SyncManager manager = context.SyncManager;
                    var reached = new ManualResetEventSlim();
                    var proceed = new ManualResetEventSlim();
                    // The handler blocks the sync worker inside its first processed item until
                    // proceed is set. This holds the transfer open long enough to see the
                    // animation running. The 30 s wait keeps a failed test from leaving the worker
                    // blocked forever.
                    manager.AddItemProcessed(new EventHandler<TransferProgressEventArgs>((s, e) => { reached.Set(); proceed.Wait(30000); }));
                    File.WriteAllText(Path.Combine(root, "b.txt"), "b");
                    manager.SyncTimer.Start(0, 300);
                    Pump(() => reached.IsSet);
                    // One more turn of the loop lets the UI apply the state change the worker
                    // queued before the animation is checked.
                    Application.DoEvents();
                    Assert.True(context.Animator.IsAnimating);
                    proceed.Set();
                    Pump(() => !context.Animator.IsAnimating);
                    // The key is built from the bucket, the segment from
                    // Localization.Messages.t(), the Base64 cloud folder and the file name.
                    Assert.True(StorageExists(account, "box/" + Localization.Messages.t() + "/" + StringCodec.EncodeBase64("Docs") + "/b.txt"));

                    // A left click switches the sync type from auto to manual. Reading the
                    // settings file back, rather than Instance, shows that the change was saved.
                    // The tooltip also gains a second line.
                    context.State.OnTrayClick(null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                    Assert.Equal(ManualAuto.manual, ProductSettings.Load(ProductSettings.ProductSettingsFullPath).CommonOptions.SyncType);
                    Assert.Equal(tooltip + Environment.NewLine + Resources.StringTable.GetString28(), context.TrayIcon.Text);
                    // With 150 characters appended, the text is cut to 126 characters. The start
                    // is kept and the end is replaced by the GetString29 marker, so the result
                    // still ends in p followed by the marker.
                    context.State.SetTooltip(new string('p', 150));
                    Assert.Equal(126, context.TrayIcon.Text.Length);
                    Assert.EndsWith("p" + Resources.StringTable.GetString29(), context.TrayIcon.Text);
                    Assert.StartsWith(tooltip + Environment.NewLine + Resources.StringTable.GetString28() + Environment.NewLine + "ppp", context.TrayIcon.Text);
                    // A second click switches the sync type back to auto.
                    context.State.OnTrayClick(null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                    Assert.Equal(ManualAuto.auto, ProductSettings.Instance.CommonOptions.SyncType);

                    // Each click returns only after its dialog has been closed by UiScript, which
                    // is why Done already holds after the release click.
                    context.TrayMenu.Items[0].PerformClick();
                    help.DropDownItems[0].PerformClick();
                    help.DropDownItems[3].PerformClick();
                    // The state is saved here so the check below can show that a cancelled release
                    // keeps the same state object.
                    TrayIconBase registered = context.State;
                    context.ReleaseItem.PerformClick();
                    Assert.True(ui.Done);
                    Assert.True(context.LicenseReleaseCancelled);
                    Assert.Same(registered, context.State);

                    Assert.True(context.SetState(new StatusTrayIcon(context)));
                    Assert.Equal(string.Format(Strings.strBetaVersionTooltip, 0), context.TrayIcon.Text);
                    Assert.False(context.ReleaseItem.Available);
                    Assert.True(context.ActivationItem.Available);

                    bool ended = false;
                    context.ThreadExit += (s, e) => ended = true;
                    // Exit ends the context. The thread exit event fires, the icon is hidden and
                    // the sync timer is stopped.
                    context.TrayMenu.Items[3].PerformClick();
                    Assert.True(ended);
                    Assert.False(context.TrayIcon.Visible);
                    Assert.False(manager.SyncTimer.IsRunning);
                }
            });
        }

        /// <summary>
        /// The licence of the test whose release the vendor accepts (the stand-in refuses every release).
        /// </summary>
        private sealed class ReleasedLicence : LicenseInfo
        {
            /// <summary>
            /// Returning Success lets the release flow go on past the vendor step.
            /// </summary>
            public override ActivationResult ReleaseActivation()
            {
                return ActivationResult.Success;
            }
        }

        [Fact]
        public void TheLicenceWindowClosesWithCloseAndAReleaseThatSucceedsGoesOnToIt()
        {
            LicensingTests.WithStandIn(reports =>
            {
                // Two message boxes are answered first, then one licence window for each context,
                // each closed with its cancel button.
                using (var ui = new UiScript().CloseMessageBox().CloseMessageBox().On<UnregisteredForm>(f => f.CancelButton.PerformClick())
                    .On<UnregisteredForm>(f => f.CancelButton.PerformClick()))
                {
                    // The account has only a name set, which gives the contexts a registered
                    // account without any storage behind it.
                    ProductSettings.RegisteredAccounts.CBSettingsCollection.Add(new SolleToAccountSettings { Settings = new S3Settings { Name = "none" }, BucketName = "box" });
                    var trial = new TrayApplicationContext();
                    var registered = new TrayApplicationContext();
                    bool ended = false, released = false;
                    trial.ThreadExit += (s, e) => ended = true;
                    registered.ThreadExit += (s, e) => released = true;
                    Assert.True(trial.SetState(new StatusTrayIcon(trial)));
                    // Activation moves the trial context to the window state. Cancelling that
                    // window ends the context, which the Pump below waits for.
                    trial.ActivationItem.PerformClick();
                    Assert.IsType<WindowTrayIcon>(trial.State);
                    Pump(() => ended, 20);
                    Assert.False(trial.TrayIcon.Visible);

                    // The licence singleton is replaced, so the second context's release is
                    // accepted.
                    typeof(Singleton<LicenseInfo>).GetField("s_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new ReleasedLicence());
                    Assert.True(registered.SetState(new TrayIconContext(registered)));
                    // A successful release stops syncing at once, moves to the window state, and
                    // ends the context once that window is cancelled.
                    registered.ReleaseItem.PerformClick();
                    Assert.IsType<WindowTrayIcon>(registered.State);
                    Assert.False(registered.SyncManager.SyncTimer.IsRunning);
                    Pump(() => released, 20);
                    Assert.True(ui.Done);
                }
            });
        }

        private static bool StorageExists(S3Settings account, string path)
        {
            return TorbeRo.Client.StoreFactory.CreateStore(account).GetFile(path, false).Exists();
        }
    }
}
