using System.Windows.Forms;
using IXRIRIX.Common.Localization;

namespace IXRIRIX.Presentation.Windows.Controls
{
    partial class PresenceItemControl
    {
        private global::System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label makecallLabel;
        private System.Windows.Forms.Label showuserLabel;
        private Common.Windows.Components.HoverImageExtenderProvider hoverImageComponent1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.PictureBox label5;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.Label avLabel;
        private Common.Windows.Components.BorderComponent borderComponent1;
        private System.Windows.Forms.LinkLabel linkLabel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel rollOverTableLayoutPanel;
        private Label teamsLabel;
        private Label consLabel;
        private Label transLabel;
        private Label webexLabel;
        private Label pickupLabel;
        private Label favouritesLabel;
        private Label confStartLabel;
        private PictureBox acdPictureBox;
        private Label callbackEmailLabel;
        private Label alwaysMonitorLabel;
        private PictureBox keyPictureBox;
        private Label acdPlaceholderLabel;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            hoverImageComponent1 = new Common.Windows.Components.HoverImageExtenderProvider();
            showuserLabel = new System.Windows.Forms.Label();
            makecallLabel = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            toolTip = new System.Windows.Forms.ToolTip(components);
            label5 = new System.Windows.Forms.PictureBox();
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            keyPictureBox = new System.Windows.Forms.PictureBox();
            lblName = new System.Windows.Forms.Label();
            avLabel = new System.Windows.Forms.Label();
            linkLabel1 = new System.Windows.Forms.LinkLabel();
            acdPictureBox = new System.Windows.Forms.PictureBox();
            borderComponent1 = new Common.Windows.Components.BorderComponent(components);
            tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            rollOverTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            teamsLabel = new System.Windows.Forms.Label();
            confStartLabel = new System.Windows.Forms.Label();
            consLabel = new System.Windows.Forms.Label();
            transLabel = new System.Windows.Forms.Label();
            webexLabel = new System.Windows.Forms.Label();
            pickupLabel = new System.Windows.Forms.Label();
            favouritesLabel = new System.Windows.Forms.Label();
            callbackEmailLabel = new System.Windows.Forms.Label();
            alwaysMonitorLabel = new System.Windows.Forms.Label();
            acdPlaceholderLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(label5)).BeginInit();
            tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(keyPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(acdPictureBox)).BeginInit();
            tableLayoutPanel2.SuspendLayout();
            rollOverTableLayoutPanel.SuspendLayout();
            SuspendLayout();
            // 
            // showuserLabel
            // 
            showuserLabel.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            borderComponent1.SetBorderWidths(showuserLabel, new System.Windows.Forms.Padding(0));
            showuserLabel.Image = Presentation.Windows.Properties.Resources.placeholder24;
            showuserLabel.Location = new System.Drawing.Point(172, 9);
            showuserLabel.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
            showuserLabel.Name = "showuserLabel";
            showuserLabel.Size = new System.Drawing.Size(24, 24);
            showuserLabel.TabIndex = 1;
            toolTip.SetToolTip(showuserLabel, "Show user");
            showuserLabel.Click += Label2_Click;
            // 
            // makecallLabel
            // 
            makecallLabel.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            borderComponent1.SetBorderWidths(makecallLabel, new System.Windows.Forms.Padding(0));
            makecallLabel.Image = Presentation.Windows.Properties.Resources.placeholder24;
            makecallLabel.Location = new System.Drawing.Point(32, 9);
            makecallLabel.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
            makecallLabel.Name = "makecallLabel";
            makecallLabel.Size = new System.Drawing.Size(24, 24);
            makecallLabel.TabIndex = 0;
            toolTip.SetToolTip(makecallLabel, "Make call");
            makecallLabel.Click += label1_Click;
            // 
            // label4
            // 
            label4.BackColor = System.Drawing.Color.Transparent;
            borderComponent1.SetBorderWidths(label4, new System.Windows.Forms.Padding(0));
            label4.Dock = System.Windows.Forms.DockStyle.Bottom;
            label4.Location = new System.Drawing.Point(0, 42);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(367, 1);
            label4.TabIndex = 28;
            toolTip.Popup += toolTip_Popup;
            // 
            // label5
            // 
            label5.Anchor = System.Windows.Forms.AnchorStyles.Left;
            borderComponent1.SetBorderWidths(label5, new System.Windows.Forms.Padding(0));
            label5.Location = new System.Drawing.Point(3, 3);
            label5.Name = "label5";
            tableLayoutPanel1.SetRowSpan(label5, 2);
            label5.Size = new System.Drawing.Size(32, 32);
            label5.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            label5.TabIndex = 29;
            label5.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            tableLayoutPanel1.AutoSize = true;
            tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            borderComponent1.SetBorderWidths(tableLayoutPanel1, new System.Windows.Forms.Padding(0));
            tableLayoutPanel1.ColumnCount = 6;
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel1.Controls.Add(keyPictureBox, 3, 0);
            tableLayoutPanel1.Controls.Add(lblName, 1, 0);
            tableLayoutPanel1.Controls.Add(label5, 0, 0);
            tableLayoutPanel1.Controls.Add(avLabel, 1, 1);
            tableLayoutPanel1.Controls.Add(linkLabel1, 2, 0);
            tableLayoutPanel1.Controls.Add(acdPictureBox, 5, 0);
            tableLayoutPanel1.Controls.Add(acdPlaceholderLabel, 4, 0);
            tableLayoutPanel1.Location = new System.Drawing.Point(0, 2);
            tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            tableLayoutPanel1.MaximumSize = new System.Drawing.Size(600, 0);
            tableLayoutPanel1.MinimumSize = new System.Drawing.Size(200, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel1.Size = new System.Drawing.Size(367, 38);
            tableLayoutPanel1.TabIndex = 31;
            // 
            // keyPictureBox
            // 
            keyPictureBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            borderComponent1.SetBorderWidths(keyPictureBox, new System.Windows.Forms.Padding(0));
            keyPictureBox.Image = Presentation.Windows.Properties.Resources.placeholder16;
            keyPictureBox.Location = new System.Drawing.Point(271, 3);
            keyPictureBox.Margin = new System.Windows.Forms.Padding(0);
            keyPictureBox.Name = "keyPictureBox";
            tableLayoutPanel1.SetRowSpan(keyPictureBox, 2);
            keyPictureBox.Size = new System.Drawing.Size(32, 32);
            keyPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            keyPictureBox.TabIndex = 36;
            keyPictureBox.TabStop = false;
            keyPictureBox.Visible = false;
            // 
            // lblName
            // 
            lblName.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblName.AutoEllipsis = true;
            lblName.BackColor = System.Drawing.Color.Transparent;
            borderComponent1.SetBorderWidths(lblName, new System.Windows.Forms.Padding(0));
            lblName.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            lblName.ForeColor = System.Drawing.Color.Black;
            lblName.Location = new System.Drawing.Point(38, 0);
            lblName.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            lblName.Name = "lblName";
            lblName.Size = new System.Drawing.Size(189, 20);
            lblName.TabIndex = 24;
            lblName.TabStop = true;
            lblName.Text = "User";
            lblName.UseMnemonic = false;
            // 
            // avLabel
            // 
            avLabel.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            avLabel.BackColor = System.Drawing.Color.Transparent;
            borderComponent1.SetBorderWidths(avLabel, new System.Windows.Forms.Padding(0));
            avLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            avLabel.ForeColor = System.Drawing.Color.Gray;
            avLabel.Location = new System.Drawing.Point(38, 22);
            avLabel.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            avLabel.Name = "avLabel";
            avLabel.Size = new System.Drawing.Size(189, 13);
            avLabel.TabIndex = 30;
            avLabel.Text = "Status";
            avLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // linkLabel1
            // 
            linkLabel1.ActiveLinkColor = System.Drawing.Color.FromArgb(52, 48, 115);
            linkLabel1.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            linkLabel1.AutoSize = true;
            borderComponent1.SetBorderWidths(linkLabel1, new System.Windows.Forms.Padding(0));
            linkLabel1.Font = new System.Drawing.Font("Segoe UI", 10F);
            linkLabel1.ForeColor = System.Drawing.Color.FromArgb(52, 48, 115);
            linkLabel1.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            linkLabel1.LinkColor = System.Drawing.Color.FromArgb(52, 48, 115);
            linkLabel1.Location = new System.Drawing.Point(230, 9);
            linkLabel1.Margin = new System.Windows.Forms.Padding(0);
            linkLabel1.Name = "linkLabel1";
            tableLayoutPanel1.SetRowSpan(linkLabel1, 2);
            linkLabel1.Size = new System.Drawing.Size(41, 19);
            linkLabel1.TabIndex = 34;
            linkLabel1.TabStop = true;
            linkLabel1.Text = "2233";
            linkLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            linkLabel1.Visible = false;
            linkLabel1.VisitedLinkColor = System.Drawing.Color.FromArgb(52, 48, 115);
            linkLabel1.LinkClicked += linkLabel1_LinkClicked;
            // 
            // acdPictureBox
            // 
            acdPictureBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            borderComponent1.SetBorderWidths(acdPictureBox, new System.Windows.Forms.Padding(0));
            acdPictureBox.Image = Presentation.Windows.Properties.Resources.placeholder16;
            acdPictureBox.Location = new System.Drawing.Point(335, 3);
            acdPictureBox.Margin = new System.Windows.Forms.Padding(0);
            acdPictureBox.Name = "acdPictureBox";
            tableLayoutPanel1.SetRowSpan(acdPictureBox, 2);
            acdPictureBox.Size = new System.Drawing.Size(32, 32);
            acdPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            acdPictureBox.TabIndex = 35;
            acdPictureBox.TabStop = false;
            acdPictureBox.Visible = false;
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.AutoSize = true;
            tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            borderComponent1.SetBorderWidths(tableLayoutPanel2, new System.Windows.Forms.Padding(0));
            tableLayoutPanel2.ColumnCount = 1;
            tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel2.Controls.Add(tableLayoutPanel1, 0, 0);
            tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 1;
            tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel2.Size = new System.Drawing.Size(367, 42);
            tableLayoutPanel2.TabIndex = 32;
            // 
            // rollOverTableLayoutPanel
            // 
            rollOverTableLayoutPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom;
            rollOverTableLayoutPanel.AutoSize = true;
            rollOverTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            rollOverTableLayoutPanel.BackColor = System.Drawing.Color.White;
            borderComponent1.SetBorderWidths(rollOverTableLayoutPanel, new System.Windows.Forms.Padding(1, 1, 0, 1));
            borderComponent1.SetBottomBorderColor(rollOverTableLayoutPanel, System.Drawing.Color.LightGray);
            rollOverTableLayoutPanel.ColumnCount = 12;
            rollOverTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 4F));
            rollOverTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            rollOverTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            rollOverTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            rollOverTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            rollOverTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            rollOverTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            rollOverTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            rollOverTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            rollOverTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            rollOverTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            rollOverTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            rollOverTableLayoutPanel.Controls.Add(showuserLabel, 7, 0);
            rollOverTableLayoutPanel.Controls.Add(makecallLabel, 2, 0);
            rollOverTableLayoutPanel.Controls.Add(teamsLabel, 8, 0);
            rollOverTableLayoutPanel.Controls.Add(confStartLabel, 4, 0);
            rollOverTableLayoutPanel.Controls.Add(consLabel, 5, 0);
            rollOverTableLayoutPanel.Controls.Add(transLabel, 6, 0);
            rollOverTableLayoutPanel.Controls.Add(webexLabel, 9, 0);
            rollOverTableLayoutPanel.Controls.Add(pickupLabel, 3, 0);
            rollOverTableLayoutPanel.Controls.Add(favouritesLabel, 10, 0);
            rollOverTableLayoutPanel.Controls.Add(callbackEmailLabel, 1, 0);
            rollOverTableLayoutPanel.Controls.Add(alwaysMonitorLabel, 11, 0);
            borderComponent1.SetLeftBorderColor(rollOverTableLayoutPanel, System.Drawing.Color.LightGray);
            rollOverTableLayoutPanel.Location = new System.Drawing.Point(46, 0);
            rollOverTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            rollOverTableLayoutPanel.Name = "rollOverTableLayoutPanel";
            borderComponent1.SetRightBorderColor(rollOverTableLayoutPanel, System.Drawing.Color.LightGray);
            rollOverTableLayoutPanel.RowCount = 1;
            rollOverTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            rollOverTableLayoutPanel.Size = new System.Drawing.Size(312, 43);
            rollOverTableLayoutPanel.TabIndex = 33;
            borderComponent1.SetTopBorderColor(rollOverTableLayoutPanel, System.Drawing.Color.LightGray);
            rollOverTableLayoutPanel.Visible = false;
            // 
            // teamsLabel
            // 
            teamsLabel.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            borderComponent1.SetBorderWidths(teamsLabel, new System.Windows.Forms.Padding(0));
            teamsLabel.Image = Presentation.Windows.Properties.Resources.placeholder24;
            teamsLabel.Location = new System.Drawing.Point(200, 9);
            teamsLabel.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
            teamsLabel.Name = "teamsLabel";
            teamsLabel.Size = new System.Drawing.Size(24, 24);
            teamsLabel.TabIndex = 1;
            teamsLabel.Visible = false;
            teamsLabel.Click += teamsLabel_Click;
            // 
            // confStartLabel
            // 
            confStartLabel.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            borderComponent1.SetBorderWidths(confStartLabel, new System.Windows.Forms.Padding(0));
            confStartLabel.Image = Presentation.Windows.Properties.Resources.placeholder24;
            confStartLabel.Location = new System.Drawing.Point(88, 9);
            confStartLabel.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
            confStartLabel.Name = "confStartLabel";
            confStartLabel.Size = new System.Drawing.Size(24, 24);
            confStartLabel.TabIndex = 0;
            confStartLabel.Visible = false;
            confStartLabel.Click += confStartLabel_Click;
            // 
            // consLabel
            // 
            consLabel.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            borderComponent1.SetBorderWidths(consLabel, new System.Windows.Forms.Padding(0));
            consLabel.Image = Presentation.Windows.Properties.Resources.placeholder24;
            consLabel.Location = new System.Drawing.Point(116, 9);
            consLabel.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
            consLabel.Name = "consLabel";
            consLabel.Size = new System.Drawing.Size(24, 24);
            consLabel.TabIndex = 0;
            consLabel.Visible = false;
            consLabel.Click += consLabel_Click;
            // 
            // transLabel
            // 
            transLabel.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            borderComponent1.SetBorderWidths(transLabel, new System.Windows.Forms.Padding(0));
            transLabel.Image = Presentation.Windows.Properties.Resources.placeholder24;
            transLabel.Location = new System.Drawing.Point(144, 9);
            transLabel.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
            transLabel.Name = "transLabel";
            transLabel.Size = new System.Drawing.Size(24, 24);
            transLabel.TabIndex = 0;
            transLabel.Visible = false;
            transLabel.Click += transLabel_Click;
            // 
            // webexLabel
            // 
            webexLabel.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            borderComponent1.SetBorderWidths(webexLabel, new System.Windows.Forms.Padding(0));
            webexLabel.Image = Presentation.Windows.Properties.Resources.placeholder24;
            webexLabel.Location = new System.Drawing.Point(228, 9);
            webexLabel.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
            webexLabel.Name = "webexLabel";
            webexLabel.Size = new System.Drawing.Size(24, 24);
            webexLabel.TabIndex = 1;
            webexLabel.Visible = false;
            webexLabel.Click += teamsLabel_Click;
            // 
            // pickupLabel
            // 
            pickupLabel.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            borderComponent1.SetBorderWidths(pickupLabel, new System.Windows.Forms.Padding(0));
            pickupLabel.Image = Presentation.Windows.Properties.Resources.placeholder24;
            pickupLabel.Location = new System.Drawing.Point(60, 9);
            pickupLabel.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
            pickupLabel.Name = "pickupLabel";
            pickupLabel.Size = new System.Drawing.Size(24, 24);
            pickupLabel.TabIndex = 0;
            pickupLabel.Visible = false;
            pickupLabel.Click += pickupLabel_Click;
            // 
            // favouritesLabel
            // 
            favouritesLabel.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            borderComponent1.SetBorderWidths(favouritesLabel, new System.Windows.Forms.Padding(0));
            favouritesLabel.Image = Presentation.Windows.Properties.Resources.placeholder24;
            favouritesLabel.Location = new System.Drawing.Point(256, 9);
            favouritesLabel.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
            favouritesLabel.Name = "favouritesLabel";
            favouritesLabel.Size = new System.Drawing.Size(24, 24);
            favouritesLabel.TabIndex = 1;
            favouritesLabel.Click += favouritesLabel_Click;
            // 
            // callbackEmailLabel
            // 
            callbackEmailLabel.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            borderComponent1.SetBorderWidths(callbackEmailLabel, new System.Windows.Forms.Padding(0));
            callbackEmailLabel.Image = Presentation.Windows.Properties.Resources.placeholder24;
            callbackEmailLabel.Location = new System.Drawing.Point(4, 9);
            callbackEmailLabel.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
            callbackEmailLabel.Name = "callbackEmailLabel";
            callbackEmailLabel.Size = new System.Drawing.Size(24, 24);
            callbackEmailLabel.TabIndex = 0;
            callbackEmailLabel.Visible = false;
            callbackEmailLabel.Click += callbackEmailLabel_Click;
            // 
            // alwaysMonitorLabel
            // 
            alwaysMonitorLabel.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            borderComponent1.SetBorderWidths(alwaysMonitorLabel, new System.Windows.Forms.Padding(0));
            alwaysMonitorLabel.Image = Presentation.Windows.Properties.Resources.placeholder24;
            alwaysMonitorLabel.Location = new System.Drawing.Point(284, 9);
            alwaysMonitorLabel.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
            alwaysMonitorLabel.Name = "alwaysMonitorLabel";
            alwaysMonitorLabel.Size = new System.Drawing.Size(24, 24);
            alwaysMonitorLabel.TabIndex = 1;
            alwaysMonitorLabel.Click += alwaysMonitorLabel_Click;
            // 
            // acdPlaceholderLabel
            // 
            borderComponent1.SetBorderWidths(acdPlaceholderLabel, new System.Windows.Forms.Padding(0));
            acdPlaceholderLabel.Location = new System.Drawing.Point(303, 0);
            acdPlaceholderLabel.Margin = new System.Windows.Forms.Padding(0);
            acdPlaceholderLabel.Name = "acdPlaceholderLabel";
            tableLayoutPanel1.SetRowSpan(acdPlaceholderLabel, 2);
            acdPlaceholderLabel.Size = new System.Drawing.Size(32, 32);
            acdPlaceholderLabel.TabIndex = 37;
            // 
            // PresenceItemControl
            // 
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            borderComponent1.SetBorderWidths(this, new System.Windows.Forms.Padding(0));
            Controls.Add(tableLayoutPanel2);
            Controls.Add(label4);
            Controls.Add(rollOverTableLayoutPanel);
            Name = "PresenceItemControl";
            RollOverPanel = rollOverTableLayoutPanel;
            Size = new System.Drawing.Size(367, 43);
            Load += PeerUserControl2_Load;
            MouseEnter += PeerUserControl2_MouseEnter;
            MouseLeave += PeerUserControl2_MouseLeave;
            ((System.ComponentModel.ISupportInitialize)(label5)).EndInit();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(keyPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(acdPictureBox)).EndInit();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            rollOverTableLayoutPanel.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
