/*
 * A folder-picker dialog wraps a BrowserTree control. The caller fills the tree through a
 * SetCloudInstance overload, shows the dialog, and then reads SelectedPath or SelectedFolder. Each
 * time the tree's selected path changes, the OK button's enabled state is reset from the tree's
 * validity. Layout and text come from the form's resources in InitializeComponent.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;

using TorbeRo.Base;
using TorbeRo.Box.Engine;
using TorbeRo.Box.TrayApp.Properties;
using TorbeRo.Shared.Controls;
using TorbeRo.Client;

namespace TorbeRo.Box.TrayApp.Dialogs
{
    using Resources = TorbeRo.Box.TrayApp.Properties.Resources;

    [Obfuscation]
    public class BrowseFolder : BaseDialog
    {
        public BrowseFolder()
        {
            InitializeComponent();
            browserTree.StrRetrievingData = Resources.strRetrievingData;
            browserTree.StrProductName = ProductSettings.ProductName;
            browserTree.ShowListBucketsAccessDeniedError = true;
            browserTree.ListBucketsAccessDeniedErrorMessage = Resources.strListBucketsAccessDenied;
            browserTree.SelectedPathChanged += browserTree_SelectedPathChanged;
        }

        private void browserTree_SelectedPathChanged(object sender, EventArgs e)
        {
            // OK is enabled only while the tree reports its selection valid, so an invalid choice
            // cannot be confirmed.
            btnOK.Enabled = browserTree.Valid;
        }

        public void SetCloudInstance( StorageClient instance, string path )
        {
            browserTree.Fill( instance, path );
        }

        public void SetCloudInstance( StorageClient instance, StorageFolder folder )
        {  
            // A null folder becomes an empty path, which is passed to Fill just as in the string
            // overload.
            var path = folder == null ? string.Empty : folder.Path;
            browserTree.Fill( instance, path );
        }

        public void SetCloudInstance( StorageClient instance, StorageFolder root, string path )
        {
            // Unlike the other overloads, this one fills from the given root folder rather than
            // from the client. A null path becomes empty.
            path = path ?? string.Empty;
            browserTree.Fill( root, path );
        }

        public void SetCloudInstance(StorageClient instance, FolderLocator folder)
        {
            // A null locator becomes an empty path. Otherwise its strFolder value is used.
            var path = folder == null ? string.Empty : folder.strFolder;
            browserTree.Fill(instance, path);
        }

        public string SelectedPath
        {
            get
            {
                return browserTree.SelectedPath;
            }
        }

        /// <summary>
        /// This hides the base member of the same name, so the tree's folder is returned only when
        /// the dialog is referenced as BrowseFolder.
        /// </summary>
        public new StorageFolder SelectedFolder
        {
            get
            {
                return browserTree.SelectedFolder;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BrowseFolder));
            this.lblDescription = new Label();
            this.line = new Label();
            this.pictureBox = new PictureBox();
            this.browserTree = new BrowserTree();
            this.ButtonsPanel.SuspendLayout();
            ((ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            // 
            // bottomLine
            // 
            resources.ApplyResources(this.bottomLine, "bottomLine");
            // 
            // ButtonsPanel
            // 
            resources.ApplyResources(this.ButtonsPanel, "ButtonsPanel");
            // 
            // lblDescription
            // 
            resources.ApplyResources(this.lblDescription, "lblDescription");
            this.lblDescription.Name = "lblDescription";
            // 
            // line
            // 
            resources.ApplyResources(this.line, "line");
            this.line.BorderStyle = BorderStyle.Fixed3D;
            this.line.Name = "line";
            // 
            // pictureBox
            // 
            this.pictureBox.Image = Resources.options32;
            resources.ApplyResources(this.pictureBox, "pictureBox");
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.TabStop = false;
            // 
            // browserTree
            // 
            resources.ApplyResources(this.browserTree, "browserTree");
            this.browserTree.Name = "browserTree";
            this.browserTree.SelectedFolder = null;
            this.browserTree.SelectedPath = "";
            // 
            // BrowseFolder
            // 
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.browserTree);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.line);
            this.Controls.Add(this.pictureBox);
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.MaximizeBox = true;
            this.Name = "BrowseFolder";
            this.Controls.SetChildIndex(this.ButtonsPanel, 0);
            this.Controls.SetChildIndex(this.pictureBox, 0);
            this.Controls.SetChildIndex(this.line, 0);
            this.Controls.SetChildIndex(this.lblDescription, 0);
            this.Controls.SetChildIndex(this.browserTree, 0);
            this.ButtonsPanel.ResumeLayout(false);
            ((ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private IContainer components;
        protected Label lblDescription;
        protected Label line;
        protected PictureBox pictureBox;
        private BrowserTree browserTree;
    }
}
