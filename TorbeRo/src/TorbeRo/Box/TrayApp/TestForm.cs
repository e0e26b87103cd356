/*
 * Debug window over a SyncManager's first active folder pair: its buttons list freshly scanned
 * local or cloud items, list the loaded file index, run a sync cycle in the background, or start
 * the sync timer. ApplyState must run before any button is clicked, since the handlers read
 * Manager and it is only assigned there. The sync button disables the four query buttons and hands
 * ExecuteSyncCycle to syncWorker. The completion handler re-enables them and copies the manager's
 * stopwatches and counters into the labels.
 */
using System;
using System.Collections.Generic;
using TorbeRo.Base;
using TorbeRo.Client;
using TorbeRo.Box.Engine;
using Resources;
using System.Windows.Forms;



namespace TorbeRo.Box.TrayApp
{
    public class TestForm : Form
    {
        
        /// <summary>
        /// Set only by ApplyState and null until then, so calling ApplyState first is a
        /// precondition for every handler that reads it.
        /// </summary>
        public SyncManager Manager;
        private System.ComponentModel.IContainer components;
        private Button globalQueryButton;
        private ListView queryListView;
        private ColumnHeader queryPathColumn;

        public int PendingJobs;
        public int CompletedJobs;

        private Button localQuery1Button;
        private Button localQuery2Button;
        private ListView localListView;
        private ColumnHeader localPathColumn;
        private Button localQuery3Button;
        private Label resultLabel;
        private Label resultCaptionLabel;
        private Label timer1CaptionLabel;
        private Label summaryLabel;
        private Label summaryCaptionLabel;
        private Label timer1Label;
        private Label timer3CaptionLabel;
        private Label timer3Label;
        private Label timer4CaptionLabel;
        private Label timer2CaptionLabel;
        private Label timer2Label;
        private Label timer4Label;
        private System.ComponentModel.BackgroundWorker syncWorker;
        private Label accountLabel;
        private Label countersLabel;
        private Button cleanQueryButton;
        private ColumnHeader queryTime1Column;
        private ColumnHeader queryTime2Column;
        private ColumnHeader localTime1Column;
        private ColumnHeader queryInfoColumn;
        private ColumnHeader localTime3Column;
        private ColumnHeader localTime2Column;
        private ColumnHeader localInfoColumn;

        public TestForm()
        {
            InitializeComponent();
            // These events are wired here, after InitializeComponent, because syncWorker does not
            // exist until that call creates it.
            syncWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(Worker_DoWork);
            syncWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);
        }

        public void ApplyState(SyncManager manager)
        {
            Manager = manager;
            // With no pairs, the title and account label keep their designer text; otherwise both
            // describe the pair at FirstActivePair, which is used as an index into PairStates.
            if (Manager.PairStates.Count > 0)
            {
                Text = Application.StartupPath;
                accountLabel.Text = StringTable.GetString34() + Manager.PairStates[Manager.FirstActivePair].DisplayName + StringTable.GetString35() + Manager.PairStates[Manager.FirstActivePair].LocalFolder + StringTable.GetString36() + Manager.PairStates[Manager.FirstActivePair].RemotePrefix + StringTable.GetString37();
                
            }
        }


        /// <summary>
        /// Raised back on the UI thread once DoWork ends, so it may touch controls; it undoes the
        /// disabling done in localQuery3_Click.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            localQuery2Button.Enabled = true;
            localQuery3Button.Enabled = true;
            localQuery1Button.Enabled = true;
            globalQueryButton.Enabled = true;

            summaryLabel.Text = Manager.StateStore.GetTotalElapsed();
            // An exception thrown by ExecuteSyncCycle arrives here as e.Error, and its message
            // replaces the operation count, but the summary, timers and counters below are still
            // refreshed from whatever the manager holds.
            if (e.Error != null)
            {
                resultLabel.Text = e.Error.Message;
            }
            else
            {
                resultLabel.Text = Manager.OperationCount.ToString();
            }
            timer1Label.Text = Manager.ComparisonStopwatch.Elapsed.ToString();
            timer2Label.Text = Manager.LocalScanStopwatch.Elapsed.ToString();
            timer3Label.Text = Manager.RemoteScanStopwatch.Elapsed.ToString();
            timer4Label.Text = Manager.StateStopwatch.Elapsed.ToString();
            countersLabel.Text = StringTable.GetString38() + Manager.UploadedCount.ToString() + StringTable.GetString39() + Manager.DownloadedCount.ToString() + StringTable.GetString40() + Manager.DeletedLocalCount.ToString() + StringTable.GetString41() + Manager.DeletedCloudCount.ToString() + StringTable.GetString42();

        }

        private void Worker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Runs on a worker thread, so it must not touch controls; any exception it throws is
            // passed to Worker_RunWorkerCompleted instead of escaping.
            Manager.ExecuteSyncCycle();
        }

        private void GlobalQuery_Click(object sender, EventArgs e)
        {
            // Rescans the pair's local items before listing them; Items[i] lines up with the item
            // just added because the list is cleared before the loop.
            Manager.RefreshLocalItems(Manager.FirstActivePair);
            queryListView.Items.Clear();
            for (int i = 0 ; i < Manager.PairStates[Manager.FirstActivePair].LocalItems.Count ; i++)
            {
                queryListView.Items.Add(Manager.PairStates[Manager.FirstActivePair].LocalItems[i].GetFullPath());
                // Local rows fill only three of the list's four columns: path, original modified
                // time and modified time, both converted to local time.
                queryListView.Items[i].SubItems.Add(Manager.PairStates[Manager.FirstActivePair].LocalItems[i].GetOriginalModifiedTime().ToLocalTime().ToString());
                queryListView.Items[i].SubItems.Add(Manager.PairStates[Manager.FirstActivePair].LocalItems[i].GetModifiedTime().ToLocalTime().ToString());
            }
        }

        private void localQuery1_Click(object sender, EventArgs e)
        {
            localQuery2Button.Enabled = false;
            localQuery1Button.Enabled = false;
            localQuery3Button.Enabled = false;
            globalQueryButton.Enabled = false;

            // The cloud refresh runs synchronously on the UI thread, unlike the sync cycle, which
            // goes through syncWorker.
            Manager.RefreshCloudItems(Manager.FirstActivePair);
            queryListView.Items.Clear();
            for (int i = 0 ; i < Manager.PairStates[Manager.FirstActivePair].CloudItems.Count ; i++)
            {
               
                queryListView.Items.Add(Manager.PairStates[Manager.FirstActivePair].CloudItems[i].GetFullPath());
                // Cloud rows put a filler string in the second column, so their two times sit one
                // column to the right of those in the local-item listing.
                queryListView.Items[i].SubItems.Add(StringTable.GetString43());
                queryListView.Items[i].SubItems.Add(Manager.PairStates[Manager.FirstActivePair].CloudItems[i].GetOriginalModifiedTime().ToLocalTime().ToString());
                queryListView.Items[i].SubItems.Add(Manager.PairStates[Manager.FirstActivePair].CloudItems[i].GetModifiedTime().ToLocalTime().ToString());
            }
            
            localQuery2Button.Enabled = true;
            localQuery1Button.Enabled = true;
            localQuery3Button.Enabled = true;
            globalQueryButton.Enabled = true;
        }

        private void localQuery2_Click(object sender, EventArgs e)
        {
            localListView.Items.Clear();
            // LoadState fills the pair's FileIndex before it is read; each entry gives five
            // columns: the path, the created, modified and server-modified times in local time,
            // and the etag.
            Manager.LoadState(Manager.FirstActivePair);

            for (int i = 0 ; i < Manager.PairStates[Manager.FirstActivePair].FileIndex.Entries.Count ; i++)
            {
                localListView.Items.Add(Manager.PairStates[Manager.FirstActivePair].FileIndex.Entries[i].Path);
                localListView.Items[i].SubItems.Add(Manager.PairStates[Manager.FirstActivePair].FileIndex.Entries[i].CreatedUtc.ToLocalTime().ToString());
                localListView.Items[i].SubItems.Add(Manager.PairStates[Manager.FirstActivePair].FileIndex.Entries[i].ModifiedUtc.ToLocalTime().ToString());
                localListView.Items[i].SubItems.Add(Manager.PairStates[Manager.FirstActivePair].FileIndex.Entries[i].ServerModifiedUtc.ToLocalTime().ToString()); 
                localListView.Items[i].SubItems.Add(Manager.PairStates[Manager.FirstActivePair].FileIndex.Entries[i].Etag);                
            }
        }

        private void localQuery3_Click(object sender, EventArgs e)
        {
            localQuery3Button.Enabled = false;
            localQuery1Button.Enabled = false;
            localQuery2Button.Enabled = false;
            globalQueryButton.Enabled = false;

            // The buttons stay disabled until Worker_RunWorkerCompleted, which also keeps
            // RunWorkerAsync from being called while the worker is busy, a case BackgroundWorker
            // rejects with an exception.
            syncWorker.RunWorkerAsync();
        }

        private void cleanQuery_Click(object sender, EventArgs e)
        {
            // Only starts the manager's SyncTimer, passing 30 for both arguments; neither list is
            // touched.
            Manager.SyncTimer.Start(30L, 30L);
        }

        

        /// <summary>
        /// Disposes the designer's component container, if one exists, before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Builds and lays out the controls and wires the button click handlers; the worker's
        /// events are wired by the constructor instead.
        /// </summary>
        private void InitializeComponent()
        {
            this.globalQueryButton = new System.Windows.Forms.Button();
            this.queryListView = new System.Windows.Forms.ListView();
            this.queryPathColumn = new System.Windows.Forms.ColumnHeader();
            this.queryTime1Column = new System.Windows.Forms.ColumnHeader();
            this.queryTime2Column = new System.Windows.Forms.ColumnHeader();
            this.queryInfoColumn = new System.Windows.Forms.ColumnHeader();
            this.localQuery1Button = new System.Windows.Forms.Button();
            this.localQuery2Button = new System.Windows.Forms.Button();
            this.localListView = new System.Windows.Forms.ListView();
            this.localPathColumn = new System.Windows.Forms.ColumnHeader();
            this.localTime1Column = new System.Windows.Forms.ColumnHeader();
            this.localTime2Column = new System.Windows.Forms.ColumnHeader();
            this.localTime3Column = new System.Windows.Forms.ColumnHeader();
            this.localQuery3Button = new System.Windows.Forms.Button();
            this.resultLabel = new System.Windows.Forms.Label();
            this.summaryLabel = new System.Windows.Forms.Label();
            this.resultCaptionLabel = new System.Windows.Forms.Label();
            this.summaryCaptionLabel = new System.Windows.Forms.Label();
            this.timer1CaptionLabel = new System.Windows.Forms.Label();
            this.timer1Label = new System.Windows.Forms.Label();
            this.timer3CaptionLabel = new System.Windows.Forms.Label();
            this.timer3Label = new System.Windows.Forms.Label();
            this.timer4CaptionLabel = new System.Windows.Forms.Label();
            this.timer2CaptionLabel = new System.Windows.Forms.Label();
            this.timer4Label = new System.Windows.Forms.Label();
            this.timer2Label = new System.Windows.Forms.Label();
            this.syncWorker = new System.ComponentModel.BackgroundWorker();
            this.accountLabel = new System.Windows.Forms.Label();
            this.countersLabel = new System.Windows.Forms.Label();
            this.cleanQueryButton = new System.Windows.Forms.Button();
            this.localInfoColumn = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // globalQueryButton
            // 
            this.globalQueryButton.Location = new System.Drawing.Point(13, 23);
            this.globalQueryButton.Name = StringTable.GetString44();
            this.globalQueryButton.Size = new System.Drawing.Size(75, 23);
            this.globalQueryButton.TabIndex = 0;
            this.globalQueryButton.Text = StringTable.GetString45();
            this.globalQueryButton.UseVisualStyleBackColor = true;
            this.globalQueryButton.Click +=GlobalQuery_Click;
            // 
            // queryListView
            // 
            this.queryListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.queryPathColumn,
            this.queryTime1Column,
            this.queryTime2Column,
            this.queryInfoColumn});
            this.queryListView.Location = new System.Drawing.Point(107, 23);
            this.queryListView.Name = StringTable.GetString46();
            this.queryListView.Size = new System.Drawing.Size(1012, 291);
            this.queryListView.TabIndex = 2;
            this.queryListView.UseCompatibleStateImageBehavior = false;
            this.queryListView.View = System.Windows.Forms.View.Details;
            // 
            // queryPathColumn
            // 
            this.queryPathColumn.Text = StringTable.GetString47();
            this.queryPathColumn.Width = 500;
            // 
            // queryTime1Column
            // 
            this.queryTime1Column.Text = StringTable.GetString48();
            this.queryTime1Column.Width = 125;
            // 
            // queryTime2Column
            // 
            this.queryTime2Column.Text = StringTable.GetString49();
            this.queryTime2Column.Width = 125;
            // 
            // queryInfoColumn
            // 
            this.queryInfoColumn.Text = StringTable.GetString50();
            this.queryInfoColumn.Width = 125;
            // 
            // localQuery1Button
            // 
            this.localQuery1Button.Location = new System.Drawing.Point(13, 53);
            this.localQuery1Button.Name = StringTable.GetString51();
            this.localQuery1Button.Size = new System.Drawing.Size(75, 23);
            this.localQuery1Button.TabIndex = 3;
            this.localQuery1Button.Text = StringTable.GetString52();
            this.localQuery1Button.UseVisualStyleBackColor = true;
            this.localQuery1Button.Click += localQuery1_Click;
            // 
            // localQuery2Button
            // 
            this.localQuery2Button.Location = new System.Drawing.Point(13, 324);
            this.localQuery2Button.Name = StringTable.GetString53();
            this.localQuery2Button.Size = new System.Drawing.Size(75, 23);
            this.localQuery2Button.TabIndex = 5;
            this.localQuery2Button.Text = StringTable.GetString54();
            this.localQuery2Button.UseVisualStyleBackColor = true;
            this.localQuery2Button.Click += localQuery2_Click;
            // 
            // localListView
            // 
            this.localListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.localPathColumn,
            this.localTime1Column,
            this.localTime2Column,
            this.localTime3Column,
            this.localInfoColumn});
            this.localListView.Location = new System.Drawing.Point(107, 324);
            this.localListView.Name = StringTable.GetString55();
            this.localListView.Size = new System.Drawing.Size(1012, 277);
            this.localListView.TabIndex = 6;
            this.localListView.UseCompatibleStateImageBehavior = false;
            this.localListView.View = System.Windows.Forms.View.Details;
            // 
            // localPathColumn
            // 
            this.localPathColumn.Text = StringTable.GetString47();
            this.localPathColumn.Width = 500;
            // 
            // localTime1Column
            // 
            this.localTime1Column.Text = StringTable.GetString48();
            this.localTime1Column.Width = 125;
            // 
            // localTime2Column
            // 
            this.localTime2Column.Text = StringTable.GetString49();
            this.localTime2Column.Width = 125;
            // 
            // localTime3Column
            // 
            this.localTime3Column.Text = StringTable.GetString56();
            this.localTime3Column.Width = 125;
            // 
            // localQuery3Button
            // 
            this.localQuery3Button.Location = new System.Drawing.Point(13, 578);
            this.localQuery3Button.Name = StringTable.GetString57();
            this.localQuery3Button.Size = new System.Drawing.Size(75, 23);
            this.localQuery3Button.TabIndex = 7;
            this.localQuery3Button.Text = StringTable.GetString58();
            this.localQuery3Button.UseVisualStyleBackColor = true;
            this.localQuery3Button.Click += localQuery3_Click;
            // 
            // resultLabel
            // 
            this.resultLabel.AutoSize = true;
            this.resultLabel.Location = new System.Drawing.Point(10, 102);
            this.resultLabel.Name = StringTable.GetString59();
            this.resultLabel.Size = new System.Drawing.Size(13, 13);
            this.resultLabel.TabIndex = 8;
            this.resultLabel.Text = StringTable.GetString60();
            // 
            // summaryLabel
            // 
            this.summaryLabel.AutoSize = true;
            this.summaryLabel.Location = new System.Drawing.Point(10, 170);
            this.summaryLabel.Name = StringTable.GetString61();
            this.summaryLabel.Size = new System.Drawing.Size(49, 13);
            this.summaryLabel.TabIndex = 10;
            this.summaryLabel.Text = StringTable.GetString62();
            // 
            // resultCaptionLabel
            // 
            this.resultCaptionLabel.AutoSize = true;
            this.resultCaptionLabel.Font = new System.Drawing.Font(StringTable.GetString63(), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.resultCaptionLabel.Location = new System.Drawing.Point(10, 89);
            this.resultCaptionLabel.Name = StringTable.GetString64();
            this.resultCaptionLabel.Size = new System.Drawing.Size(92, 13);
            this.resultCaptionLabel.TabIndex = 11;
            this.resultCaptionLabel.Text = StringTable.GetString65();
            // 
            // summaryCaptionLabel
            // 
            this.summaryCaptionLabel.AutoSize = true;
            this.summaryCaptionLabel.Font = new System.Drawing.Font(StringTable.GetString63(), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.summaryCaptionLabel.Location = new System.Drawing.Point(10, 157);
            this.summaryCaptionLabel.Name = StringTable.GetString66();
            this.summaryCaptionLabel.Size = new System.Drawing.Size(90, 13);
            this.summaryCaptionLabel.TabIndex = 12;
            this.summaryCaptionLabel.Text = StringTable.GetString67();
            // 
            // timer1CaptionLabel
            // 
            this.timer1CaptionLabel.AutoSize = true;
            this.timer1CaptionLabel.Font = new System.Drawing.Font(StringTable.GetString63(), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.timer1CaptionLabel.Location = new System.Drawing.Point(10, 123);
            this.timer1CaptionLabel.Name = StringTable.GetString68();
            this.timer1CaptionLabel.Size = new System.Drawing.Size(62, 13);
            this.timer1CaptionLabel.TabIndex = 14;
            this.timer1CaptionLabel.Text = StringTable.GetString69();
            // 
            // timer1Label
            // 
            this.timer1Label.AutoSize = true;
            this.timer1Label.Location = new System.Drawing.Point(10, 136);
            this.timer1Label.Name = StringTable.GetString70();
            this.timer1Label.Size = new System.Drawing.Size(49, 13);
            this.timer1Label.TabIndex = 13;
            this.timer1Label.Text = StringTable.GetString62();
            // 
            // timer3CaptionLabel
            // 
            this.timer3CaptionLabel.AutoSize = true;
            this.timer3CaptionLabel.Font = new System.Drawing.Font(StringTable.GetString63(), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.timer3CaptionLabel.Location = new System.Drawing.Point(10, 252);
            this.timer3CaptionLabel.Name = StringTable.GetString71();
            this.timer3CaptionLabel.Size = new System.Drawing.Size(73, 13);
            this.timer3CaptionLabel.TabIndex = 20;
            this.timer3CaptionLabel.Text = StringTable.GetString72();
            // 
            // timer3Label
            // 
            this.timer3Label.AutoSize = true;
            this.timer3Label.Location = new System.Drawing.Point(10, 265);
            this.timer3Label.Name = StringTable.GetString73();
            this.timer3Label.Size = new System.Drawing.Size(49, 13);
            this.timer3Label.TabIndex = 19;
            this.timer3Label.Text = StringTable.GetString62();
            // 
            // timer4CaptionLabel
            // 
            this.timer4CaptionLabel.AutoSize = true;
            this.timer4CaptionLabel.Font = new System.Drawing.Font(StringTable.GetString63(), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.timer4CaptionLabel.Location = new System.Drawing.Point(10, 286);
            this.timer4CaptionLabel.Name = StringTable.GetString74();
            this.timer4CaptionLabel.Size = new System.Drawing.Size(69, 13);
            this.timer4CaptionLabel.TabIndex = 18;
            this.timer4CaptionLabel.Text = StringTable.GetString75();
            // 
            // timer2CaptionLabel
            // 
            this.timer2CaptionLabel.AutoSize = true;
            this.timer2CaptionLabel.Font = new System.Drawing.Font(StringTable.GetString63(), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.timer2CaptionLabel.Location = new System.Drawing.Point(10, 218);
            this.timer2CaptionLabel.Name = StringTable.GetString76();
            this.timer2CaptionLabel.Size = new System.Drawing.Size(76, 13);
            this.timer2CaptionLabel.TabIndex = 17;
            this.timer2CaptionLabel.Text = StringTable.GetString77();
            // 
            // timer4Label
            // 
            this.timer4Label.AutoSize = true;
            this.timer4Label.Location = new System.Drawing.Point(10, 299);
            this.timer4Label.Name = StringTable.GetString78();
            this.timer4Label.Size = new System.Drawing.Size(49, 13);
            this.timer4Label.TabIndex = 16;
            this.timer4Label.Text = StringTable.GetString62();
            // 
            // timer2Label
            // 
            this.timer2Label.AutoSize = true;
            this.timer2Label.Location = new System.Drawing.Point(10, 231);
            this.timer2Label.Name = StringTable.GetString79();
            this.timer2Label.Size = new System.Drawing.Size(49, 13);
            this.timer2Label.TabIndex = 15;
            this.timer2Label.Text = StringTable.GetString62();
            // 
            // accountLabel
            // 
            this.accountLabel.AutoSize = true;
            this.accountLabel.Font = new System.Drawing.Font(StringTable.GetString63(), 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.accountLabel.Location = new System.Drawing.Point(107, 4);
            this.accountLabel.Name = StringTable.GetString80();
            this.accountLabel.Size = new System.Drawing.Size(71, 15);
            this.accountLabel.TabIndex = 21;
            this.accountLabel.Text = StringTable.GetString81();
            // 
            // countersLabel
            // 
            this.countersLabel.AutoSize = true;
            this.countersLabel.Location = new System.Drawing.Point(110, 608);
            this.countersLabel.Name = StringTable.GetString82();
            this.countersLabel.Size = new System.Drawing.Size(41, 13);
            this.countersLabel.TabIndex = 22;
            this.countersLabel.Text = StringTable.GetString82();
            // 
            // cleanQueryButton
            // 
            this.cleanQueryButton.Location = new System.Drawing.Point(13, 382);
            this.cleanQueryButton.Name = StringTable.GetString83();
            this.cleanQueryButton.Size = new System.Drawing.Size(75, 23);
            this.cleanQueryButton.TabIndex = 23;
            this.cleanQueryButton.Text = StringTable.GetString83();
            this.cleanQueryButton.UseVisualStyleBackColor = true;
            this.cleanQueryButton.Click += cleanQuery_Click;
            // 
            // localInfoColumn
            // 
            this.localInfoColumn.Text = StringTable.GetString84();
            // 
            // TestForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1130, 660);
            this.Controls.Add(this.cleanQueryButton);
            this.Controls.Add(this.countersLabel);
            this.Controls.Add(this.accountLabel);
            this.Controls.Add(this.timer3CaptionLabel);
            this.Controls.Add(this.timer3Label);
            this.Controls.Add(this.timer4CaptionLabel);
            this.Controls.Add(this.timer2CaptionLabel);
            this.Controls.Add(this.timer4Label);
            this.Controls.Add(this.timer2Label);
            this.Controls.Add(this.timer1CaptionLabel);
            this.Controls.Add(this.timer1Label);
            this.Controls.Add(this.summaryCaptionLabel);
            this.Controls.Add(this.resultCaptionLabel);
            this.Controls.Add(this.summaryLabel);
            this.Controls.Add(this.resultLabel);
            this.Controls.Add(this.localQuery3Button);
            this.Controls.Add(this.localListView);
            this.Controls.Add(this.localQuery2Button);
            this.Controls.Add(this.localQuery1Button);
            this.Controls.Add(this.queryListView);
            this.Controls.Add(this.globalQueryButton);
            this.Name = StringTable.GetString85();
            this.Text = StringTable.GetString86();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
