namespace IXRIRIX.Presentation.Windows.Fragments
{
    partial class RelatedDataFullControlFragment
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RelatedDataFullControlFragment));
            this.tabControl2 = new IXRIRIX.Common.Windows.Controls.TabControlEx();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.addressBookSearchQueryControlFragment = new IXRIRIX.Presentation.Windows.Fragments.AddressBookSearchControlFragment();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.relatedTimelineControlFragment1 = new IXRIRIX.Presentation.Windows.Fragments.RelatedTimelineControlFragment();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.relatedTimelineControlFragment2 = new IXRIRIX.Presentation.Windows.Fragments.RelatedTimelineControlFragment();
            this.menuLabel = new System.Windows.Forms.Label();
            this.refreshLabel = new System.Windows.Forms.Label();
            this.loadingPictureBox = new System.Windows.Forms.PictureBox();
            this.hoverImageExtenderProvider1 = new IXRIRIX.Common.Windows.Components.HoverImageExtenderProvider();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.selectDataTypesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tabControl2.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.tabPage4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.loadingPictureBox)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl2
            // 
            this.tabControl2.Controls.Add(this.tabPage3);
            this.tabControl2.Controls.Add(this.tabPage4);
            this.tabControl2.Controls.Add(this.tabPage1);
            this.tabControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl2.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControl2.ItemSize = new System.Drawing.Size(51, 30);
            this.tabControl2.Location = new System.Drawing.Point(0, 0);
            this.tabControl2.Margin = new System.Windows.Forms.Padding(0);
            this.tabControl2.Multiline = true;
            this.tabControl2.Name = "tabControl2";
            this.tabControl2.SelectedIndex = 0;
            this.tabControl2.Size = new System.Drawing.Size(313, 241);
            this.tabControl2.TabIndex = 12;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.addressBookSearchQueryControlFragment);
            this.tabPage1.Location = new System.Drawing.Point(1, 34);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(312, 203);
            this.tabPage1.TabIndex = 2;
            this.tabPage1.Text = "Other CRM";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // addressBookSearchQueryControlFragment
            // 
            this.addressBookSearchQueryControlFragment.BackColor = System.Drawing.Color.White;
            this.addressBookSearchQueryControlFragment.Dock = System.Windows.Forms.DockStyle.Fill;
            this.addressBookSearchQueryControlFragment.IsCompact = true;
            this.addressBookSearchQueryControlFragment.Kind = IXRIRIX.Presentation.Windows.Fragments.AddressBookSearchControlFragment.AddressBookSearchControlKind.TrayMenu;
            this.addressBookSearchQueryControlFragment.Location = new System.Drawing.Point(0, 0);
            this.addressBookSearchQueryControlFragment.Margin = new System.Windows.Forms.Padding(0);
            this.addressBookSearchQueryControlFragment.Name = "addressBookSearchQueryControlFragment";
            this.addressBookSearchQueryControlFragment.SearchResults = null;
            this.addressBookSearchQueryControlFragment.SelectedRecordTypeId = null;
            this.addressBookSearchQueryControlFragment.Size = new System.Drawing.Size(312, 203);
            this.addressBookSearchQueryControlFragment.Sources = null;
            this.addressBookSearchQueryControlFragment.TabIndex = 1;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.relatedTimelineControlFragment1);
            this.tabPage3.Location = new System.Drawing.Point(1, 34);
            this.tabPage3.Margin = new System.Windows.Forms.Padding(0);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(312, 203);
            this.tabPage3.TabIndex = 0;
            this.tabPage3.Text = "Activity";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // relatedTimelineControlFragment1
            // 
            this.relatedTimelineControlFragment1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.relatedTimelineControlFragment1.Location = new System.Drawing.Point(0, 0);
            this.relatedTimelineControlFragment1.Margin = new System.Windows.Forms.Padding(0);
            this.relatedTimelineControlFragment1.Name = "relatedTimelineControlFragment1";
            this.relatedTimelineControlFragment1.RelatedDataProgress = 0;
            this.relatedTimelineControlFragment1.RelatedRecordTypes = null;
            this.relatedTimelineControlFragment1.Size = new System.Drawing.Size(312, 203);
            this.relatedTimelineControlFragment1.TabIndex = 0;
            this.relatedTimelineControlFragment1.TrackConnectedCall = false;
            this.relatedTimelineControlFragment1.ContactChanged += new System.EventHandler(this.relatedTimelineControlFragment1_ContactChanged);
            this.relatedTimelineControlFragment1.RelatedDataProgressChanged += new System.EventHandler(this.relatedTimelineControlFragment1_RelatedDataProgressChanged);
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.relatedTimelineControlFragment2);
            this.tabPage4.Location = new System.Drawing.Point(1, 34);
            this.tabPage4.Margin = new System.Windows.Forms.Padding(0);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Size = new System.Drawing.Size(312, 203);
            this.tabPage4.TabIndex = 1;
            this.tabPage4.Text = "Related";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // relatedTimelineControlFragment2
            // 
            this.relatedTimelineControlFragment2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.relatedTimelineControlFragment2.Location = new System.Drawing.Point(0, 0);
            this.relatedTimelineControlFragment2.Margin = new System.Windows.Forms.Padding(0);
            this.relatedTimelineControlFragment2.Name = "relatedTimelineControlFragment2";
            this.relatedTimelineControlFragment2.RelatedDataKind = IXRIRIX.Common.CrmAddin.RelatedDataKind.Child;
            this.relatedTimelineControlFragment2.RelatedDataProgress = 0;
            this.relatedTimelineControlFragment2.RelatedRecordTypes = null;
            this.relatedTimelineControlFragment2.Size = new System.Drawing.Size(312, 203);
            this.relatedTimelineControlFragment2.TabIndex = 1;
            this.relatedTimelineControlFragment2.TrackConnectedCall = false;
            // 
            // menuLabel
            // 
            this.menuLabel.BackColor = System.Drawing.Color.Transparent;
            this.menuLabel.Image = ((System.Drawing.Image)(resources.GetObject("menuLabel.Image")));
            this.menuLabel.Location = new System.Drawing.Point(60, 0);
            this.menuLabel.Margin = new System.Windows.Forms.Padding(0);
            this.menuLabel.Name = "menuLabel";
            this.menuLabel.Size = new System.Drawing.Size(24, 24);
            this.menuLabel.TabIndex = 5;
            this.menuLabel.Click += new System.EventHandler(this.menuLabel_Click);
            // 
            // refreshLabel
            // 
            this.refreshLabel.BackColor = System.Drawing.Color.Transparent;
            this.refreshLabel.Image = ((System.Drawing.Image)(resources.GetObject("refreshLabel.Image")));
            this.refreshLabel.Location = new System.Drawing.Point(36, 0);
            this.refreshLabel.Margin = new System.Windows.Forms.Padding(0);
            this.refreshLabel.Name = "refreshLabel";
            this.refreshLabel.Size = new System.Drawing.Size(24, 24);
            this.refreshLabel.TabIndex = 4;
            this.toolTip1.SetToolTip(this.refreshLabel, "Refresh");
            this.refreshLabel.Click += new System.EventHandler(this.refreshLabel_Click);
            // 
            // loadingPictureBox
            // 
            this.loadingPictureBox.Image = global::IXRIRIX.Presentation.Windows.Properties.Resources.throbber;
            this.loadingPictureBox.Location = new System.Drawing.Point(0, 0);
            this.loadingPictureBox.Margin = new System.Windows.Forms.Padding(0);
            this.loadingPictureBox.Name = "loadingPictureBox";
            this.loadingPictureBox.Size = new System.Drawing.Size(24, 24);
            this.loadingPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.loadingPictureBox.TabIndex = 6;
            this.loadingPictureBox.TabStop = false;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectDataTypesToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(163, 26);
            // 
            // selectDataTypesToolStripMenuItem
            // 
            this.selectDataTypesToolStripMenuItem.Name = "selectDataTypesToolStripMenuItem";
            this.selectDataTypesToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.selectDataTypesToolStripMenuItem.Text = "Select data types";
            this.selectDataTypesToolStripMenuItem.Click += new System.EventHandler(this.selectDataTypesToolStripMenuItem_Click);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.Controls.Add(this.menuLabel);
            this.panel1.Controls.Add(this.loadingPictureBox);
            this.panel1.Controls.Add(this.refreshLabel);
            this.panel1.Location = new System.Drawing.Point(228, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(84, 31);
            this.panel1.TabIndex = 1;
            // 
            // RelatedDataFullControlFragment
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.tabControl2);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "RelatedDataFullControlFragment";
            this.Size = new System.Drawing.Size(313, 241);
            this.tabControl2.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.tabPage4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.loadingPictureBox)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private IXRIRIX.Common.Windows.Controls.TabControlEx tabControl2;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.TabPage tabPage4;
        private RelatedTimelineControlFragment relatedTimelineControlFragment1;
        private System.Windows.Forms.Label menuLabel;
        private System.Windows.Forms.Label refreshLabel;
        private IXRIRIX.Common.Windows.Components.HoverImageExtenderProvider hoverImageExtenderProvider1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private RelatedTimelineControlFragment relatedTimelineControlFragment2;
        private System.Windows.Forms.ToolStripMenuItem selectDataTypesToolStripMenuItem;
        private System.Windows.Forms.PictureBox loadingPictureBox;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TabPage tabPage1;
        private AddressBookSearchControlFragment addressBookSearchQueryControlFragment;
    }
}
