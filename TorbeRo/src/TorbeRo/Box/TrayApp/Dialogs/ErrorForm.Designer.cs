using System;
using System.ComponentModel;
using System.Windows.Forms;

// ReSharper disable CheckNamespace
namespace TorbeRo.Box.TrayApp.Dialogs // ReSharper restore CheckNamespace
{
    public partial class ErrorForm
    {
        private System.Windows.Forms.Label lblDescr;
        private Button bOk;
        private Button bCancel;
        private Button bOpenDetails;
        private System.Windows.Forms.ImageList imageList1;
        private Shared.Controls.TextBoxReadOnly tbDetails;
        private System.Windows.Forms.PictureBox pbImage;
        private ProgressBar progressBar;

        #region WinForm Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        private System.ComponentModel.IContainer components;
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ErrorForm));
            this.lblDescr = new System.Windows.Forms.Label();
            this.bOk = new System.Windows.Forms.Button();
            this.bOpenDetails = new System.Windows.Forms.Button();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.bCancel = new System.Windows.Forms.Button();
            this.tbDetails = new TorbeRo.Shared.Controls.TextBoxReadOnly();
            this.pbImage = new System.Windows.Forms.PictureBox();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            ((System.ComponentModel.ISupportInitialize)(this.pbImage)).BeginInit();
            this.SuspendLayout();
            // 
            // lblDescr
            // 
            resources.ApplyResources(this.lblDescr, "lblDescr");
            this.lblDescr.Name = "lblDescr";
            // 
            // bOk
            // 
            resources.ApplyResources(this.bOk, "bOk");
            this.bOk.BackColor = System.Drawing.SystemColors.Control;
            this.bOk.Name = "bOk";
            this.bOk.UseVisualStyleBackColor = true;
            this.bOk.Click += new System.EventHandler(this.bOk_Click);
            // 
            // bOpenDetails
            // 
            resources.ApplyResources(this.bOpenDetails, "bOpenDetails");
            this.bOpenDetails.Name = "bOpenDetails";
            this.bOpenDetails.UseVisualStyleBackColor = true;
            this.bOpenDetails.Click += new System.EventHandler(this.bOpenDetails_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "piclogo1.ico");
            this.imageList1.Images.SetKeyName(1, "error16.ico");
            this.imageList1.Images.SetKeyName(2, "alert32.bmp");
            this.imageList1.Images.SetKeyName(3, "_alert16.png");
            // 
            // bCancel
            // 
            resources.ApplyResources(this.bCancel, "bCancel");
            this.bCancel.BackColor = System.Drawing.SystemColors.Control;
            this.bCancel.Name = "bCancel";
            this.bCancel.UseVisualStyleBackColor = true;
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            // 
            // tbDetails
            // 
            resources.ApplyResources(this.tbDetails, "tbDetails");
            this.tbDetails.Name = "tbDetails";
            // 
            // pbImage
            // 
            this.pbImage.Image = global::TorbeRo.Box.TrayApp.Properties.Resources.error32;
            resources.ApplyResources(this.pbImage, "pbImage");
            this.pbImage.Name = "pbImage";
            this.pbImage.TabStop = false;
            // 
            // progressBar
            // 
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.Name = "progressBar";
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            // 
            // ErrorForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.pbImage);
            this.Controls.Add(this.tbDetails);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.bOpenDetails);
            this.Controls.Add(this.bOk);
            this.Controls.Add(this.lblDescr);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ErrorForm";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.pbImage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
