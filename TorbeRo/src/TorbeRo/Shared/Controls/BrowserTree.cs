using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using TorbeRo.Client;

namespace TorbeRo.Shared.Controls
{
    /// <summary>
    /// A tree of a storage's folders (at the cloud root, the buckets). Each level is listed in the background when it
    /// is first shown or expanded; until then its node holds a "retrieving data" item. Selecting a node sets
    /// SelectedPath/SelectedFolder and raises SelectedPathChanged.
    /// </summary>
    public class BrowserTree : UserControl
    {
        private readonly TreeView m_tree = new TreeView();
        private StorageFolder m_root;
        private string m_selectedPath = "";

        public event EventHandler SelectedPathChanged;

        public string StrRetrievingData { get; set; }
        public string StrProductName { get; set; }
        public bool ShowListBucketsAccessDeniedError { get; set; }
        public string ListBucketsAccessDeniedErrorMessage { get; set; }

        public BrowserTree()
        {
            m_tree.Dock = DockStyle.Fill;
            m_tree.HideSelection = false;
            m_tree.BeforeExpand += (s, e) => Load(e.Node);
            // A "retrieving data" item selected by the tree keeps the path still to be selected.
            m_tree.AfterSelect += (s, e) => SelectedPath = e.Node.Tag is StorageFolder ? ((StorageFolder)e.Node.Tag).Path : m_selectedPath;
            Controls.Add(m_tree);
        }

        /// <summary>
        /// True when a folder is selected.
        /// </summary>
        public bool Valid
        {
            get { return SelectedFolder != null; }
        }

        /// <summary>
        /// The full path of the selected folder; set, it is selected as soon as its level is listed.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SelectedPath
        {
            get { return m_selectedPath; }
            set
            {
                m_selectedPath = (value ?? "").Trim('/');
                SelectPending(m_tree.Nodes);
                if (SelectedPathChanged != null)
                    SelectedPathChanged(this, EventArgs.Empty);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public StorageFolder SelectedFolder
        {
            get { return m_tree.SelectedNode == null ? null : m_tree.SelectedNode.Tag as StorageFolder; }
            set { SelectedPath = value == null ? "" : value.Path; }
        }

        public void Fill(StorageClient client, string path)
        {
            Fill(client.GetRoot(), path);
        }

        public void Fill(StorageFolder root, string path)
        {
            m_root = root;
            m_tree.Nodes.Clear();
            SelectedPath = path;
            Load(null);
        }

        private TreeNodeCollection NodesOf(TreeNode node)
        {
            return node == null ? m_tree.Nodes : node.Nodes;
        }

        /// <summary>
        /// Lists the level under node (the root for null) once, in the background.
        /// </summary>
        private void Load(TreeNode node)
        {
            TreeNodeCollection nodes = NodesOf(node);
            if (node != null && (nodes.Count != 1 || nodes[0].Tag != null))
                return;
            nodes.Clear();
            nodes.Add(new TreeNode(StrRetrievingData) { Tag = "loading" });
            StorageFolder folder = node == null ? m_root : (StorageFolder)node.Tag;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (s, e) => e.Result = folder.List("", null).OfType<StorageFolder>().ToArray();
            worker.RunWorkerCompleted += (s, e) => Loaded(node, folder, e);
            worker.RunWorkerAsync();
        }

        private void Loaded(TreeNode node, StorageFolder folder, RunWorkerCompletedEventArgs e)
        {
            if (IsDisposed || folder != (node == null ? m_root : node.Tag))
                return;
            TreeNodeCollection nodes = NodesOf(node);
            nodes.Clear();
            if (e.Error != null)
            {
                ShowError(e.Error);
                return;
            }
            foreach (StorageFolder child in (StorageFolder[])e.Result)
            {
                TreeNode childNode = new TreeNode(child.Name) { Tag = child };
                childNode.Nodes.Add(new TreeNode(StrRetrievingData));
                nodes.Add(childNode);
            }
            SelectPending(nodes);
        }

        private void ShowError(Exception error)
        {
            var serviceError = error as Amazon.Runtime.AmazonServiceException;
            bool denied = serviceError != null && serviceError.StatusCode == HttpStatusCode.Forbidden;
            string message = denied && ShowListBucketsAccessDeniedError ? ListBucketsAccessDeniedErrorMessage : error.Message;
            if (FindForm() != null && Visible)
                MessageBox.Show(this, message, StrProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Selects the node of SelectedPath among nodes, or expands the one on the way to it.
        /// </summary>
        private void SelectPending(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                StorageFolder folder = node.Tag as StorageFolder;
                if (folder == null || m_selectedPath.Length == 0)
                    continue;
                if (folder.Path == m_selectedPath)
                    m_tree.SelectedNode = node;
                else if (m_selectedPath.StartsWith(folder.Path + "/", StringComparison.Ordinal))
                    node.Expand();
            }
        }
    }

    /// <summary>
    /// A cloud folder by its full path.
    /// </summary>
    public class FolderLocator
    {
        public string strFolder;
    }
}
