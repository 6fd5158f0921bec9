using IXRIRIX.Common.Windows;
using IXRIRIX.Common.Windows.Components;

namespace IXRIRIX.Presentation.Windows.Fragments
{
    partial class CallPreviewControlFragment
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
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.indigoPanel = new System.Windows.Forms.Panel();
            this.borderLineLabel = new System.Windows.Forms.Label();
            this.ddiPictureBox = new System.Windows.Forms.PictureBox();
            this.localContactLabel = new System.Windows.Forms.Label();
            this.callActionsControl = new CallActionsControlFragment();
            this.contactPreviewControl = new ContactPreviewControlFragment();
            this.label1 = new System.Windows.Forms.Label();
            this.participantsPanel = new System.Windows.Forms.Panel();
            this.participantsTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.nonTranslableControlsComponent1 = new NonTranslableControlsComponent(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            this.indigoPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ddiPictureBox)).BeginInit();
            this.participantsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.White;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.indigoPanel, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.callActionsControl, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.contactPreviewControl, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.participantsPanel, 0, 1);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 5;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(494, 125);
            this.tableLayoutPanel1.TabIndex = 3;
            this.tableLayoutPanel1.CellPaint += new System.Windows.Forms.TableLayoutCellPaintEventHandler(this.tableLayoutPanel1_CellPaint);
            this.tableLayoutPanel1.SizeChanged += new System.EventHandler(this.tableLayoutPanel1_SizeChanged);
            this.tableLayoutPanel1.ControlAdded += new System.Windows.Forms.ControlEventHandler(this.tableLayoutPanel1_ControlAdded);
            // 
            // indigoPanel
            // 
            this.indigoPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.indigoPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(227)))), ((int)(((byte)(249)))));
            this.indigoPanel.Controls.Add(this.borderLineLabel);
            this.indigoPanel.Controls.Add(this.ddiPictureBox);
            this.indigoPanel.Controls.Add(this.localContactLabel);
            this.indigoPanel.Location = new System.Drawing.Point(0, 56);
            this.indigoPanel.Margin = new System.Windows.Forms.Padding(0);
            this.indigoPanel.Name = "indigoPanel";
            this.indigoPanel.Size = new System.Drawing.Size(494, 32);
            this.indigoPanel.TabIndex = 6;
            this.indigoPanel.Visible = false;
            // 
            // borderLineLabel
            // 
            this.borderLineLabel.BackColor = System.Drawing.Color.Red;
            this.borderLineLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.borderLineLabel.Location = new System.Drawing.Point(0, 0);
            this.borderLineLabel.Name = "borderLineLabel";
            this.borderLineLabel.Size = new System.Drawing.Size(494, 1);
            this.borderLineLabel.TabIndex = 2;
            this.borderLineLabel.Text = "label1";
            // 
            // ddiPictureBox
            // 
            this.ddiPictureBox.Image = global::IXRIRIX.Presentation.Windows.Properties.Resources.placeholder16;
            this.ddiPictureBox.Location = new System.Drawing.Point(9, 11);
            this.ddiPictureBox.Name = "ddiPictureBox";
            this.ddiPictureBox.Size = new System.Drawing.Size(10, 10);
            this.ddiPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.ddiPictureBox.TabIndex = 1;
            this.ddiPictureBox.TabStop = false;
            // 
            // localContactLabel
            // 
            this.localContactLabel.AutoSize = true;
            this.localContactLabel.Location = new System.Drawing.Point(25, 10);
            this.localContactLabel.Name = "localContactLabel";
            this.localContactLabel.Size = new System.Drawing.Size(35, 13);
            this.localContactLabel.TabIndex = 0;
            this.localContactLabel.Text = "label1";
            this.nonTranslableControlsComponent1.SetTranslatable(this.localContactLabel, TranslatableState.NotTranslatable);
            // 
            // callActionsControl
            // 
            this.callActionsControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.callActionsControl.BackColor = System.Drawing.Color.White;
            this.callActionsControl.Location = new System.Drawing.Point(0, 89);
            this.callActionsControl.Margin = new System.Windows.Forms.Padding(0, 0, 5, 0);
            this.callActionsControl.Name = "callActionsControl";
            this.callActionsControl.Size = new System.Drawing.Size(489, 36);
            this.callActionsControl.TabIndex = 3;
            this.callActionsControl.Tel = "";
            // 
            // contactPreviewControl
            // 
            this.contactPreviewControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.contactPreviewControl.AutoSize = true;
            this.contactPreviewControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.contactPreviewControl.BackColor = System.Drawing.Color.White;
            this.contactPreviewControl.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.contactPreviewControl.Location = new System.Drawing.Point(0, 0);
            this.contactPreviewControl.Margin = new System.Windows.Forms.Padding(0);
            this.contactPreviewControl.Name = "contactPreviewControl";
            this.contactPreviewControl.RelatedRecordTypes = null;
            this.contactPreviewControl.ShowActions = true;
            this.contactPreviewControl.ShowNotes = true;
            this.contactPreviewControl.ShowTel = false;
            this.contactPreviewControl.Size = new System.Drawing.Size(494, 56);
            this.contactPreviewControl.TabIndex = 0;
            this.contactPreviewControl.Load += new System.EventHandler(this.contactPreviewControl_Load);
            this.contactPreviewControl.SizeChanged += new System.EventHandler(this.contactPreviewControl_SizeChanged);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(175)))), ((int)(((byte)(217)))), ((int)(((byte)(231)))));
            this.label1.Location = new System.Drawing.Point(0, 88);
            this.label1.Margin = new System.Windows.Forms.Padding(0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(494, 1);
            this.label1.TabIndex = 7;
            // 
            // participantsPanel
            // 
            this.participantsPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.participantsPanel.AutoScroll = true;
            this.participantsPanel.Controls.Add(this.participantsTableLayoutPanel);
            this.participantsPanel.Location = new System.Drawing.Point(0, 56);
            this.participantsPanel.Margin = new System.Windows.Forms.Padding(0);
            this.participantsPanel.MaximumSize = new System.Drawing.Size(999999, 250);
            this.participantsPanel.Name = "participantsPanel";
            this.participantsPanel.Size = new System.Drawing.Size(494, 0);
            this.participantsPanel.TabIndex = 9;
            // 
            // participantsTableLayoutPanel
            // 
            this.participantsTableLayoutPanel.AutoSize = true;
            this.participantsTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.participantsTableLayoutPanel.ColumnCount = 1;
            this.participantsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.participantsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.participantsTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.participantsTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.participantsTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.participantsTableLayoutPanel.Name = "participantsTableLayoutPanel";
            this.participantsTableLayoutPanel.RowCount = 2;
            this.participantsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.participantsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.participantsTableLayoutPanel.Size = new System.Drawing.Size(494, 0);
            this.participantsTableLayoutPanel.TabIndex = 8;
            this.participantsTableLayoutPanel.CellPaint += new System.Windows.Forms.TableLayoutCellPaintEventHandler(this.participantsTableLayoutPanel_CellPaint);
            this.participantsTableLayoutPanel.SizeChanged += new System.EventHandler(this.ParticipantsTableLayoutPanel_SizeChanged);
            // 
            // CallPreviewControlFragment
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.Black;
            this.BackColorSwitch = false;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "CallPreviewControlFragment";
            this.Size = new System.Drawing.Size(494, 125);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.indigoPanel.ResumeLayout(false);
            this.indigoPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ddiPictureBox)).EndInit();
            this.participantsPanel.ResumeLayout(false);
            this.participantsPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ContactPreviewControlFragment contactPreviewControl;
        private System.Windows.Forms.Panel indigoPanel;
        private CallActionsControlFragment callActionsControl;
        private System.Windows.Forms.Label localContactLabel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.PictureBox ddiPictureBox;
        private System.Windows.Forms.Label borderLineLabel;
        private NonTranslableControlsComponent nonTranslableControlsComponent1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TableLayoutPanel participantsTableLayoutPanel;
        private System.Windows.Forms.Panel participantsPanel;
    }
}
