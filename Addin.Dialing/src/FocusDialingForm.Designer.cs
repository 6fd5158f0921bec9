namespace Addin.Dialing
{
   partial class FocusDialingForm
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

      private void InitializeComponent()
      {
         this.makeCallButton = new System.Windows.Forms.Button();
         this.hangupButton = new System.Windows.Forms.Button();
         this.dismissButton = new System.Windows.Forms.Button();
         this.controlTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
         this.controlTableLayoutPanel.SuspendLayout();
         this.SuspendLayout();
         // 
         // makeCallButton
         // 
         this.makeCallButton.Image = global::Addin.Dialing.Properties.Resources.Makecall16;
         this.makeCallButton.Location = new System.Drawing.Point(0, 0);
         this.makeCallButton.Margin = new System.Windows.Forms.Padding(0);
         this.makeCallButton.Name = "makeCallButton";
         this.makeCallButton.Size = new System.Drawing.Size(24, 24);
         this.makeCallButton.TabIndex = 0;
         this.makeCallButton.UseVisualStyleBackColor = true;
         this.makeCallButton.Click += new System.EventHandler(this.MakeCallButton_Click);
         // 
         // hangupButton
         // 
         this.hangupButton.Enabled = false;
         this.hangupButton.Image = global::Addin.Dialing.Properties.Resources.Hangup16;
         this.hangupButton.Location = new System.Drawing.Point(24, 0);
         this.hangupButton.Margin = new System.Windows.Forms.Padding(0);
         this.hangupButton.Name = "hangupButton";
         this.hangupButton.Size = new System.Drawing.Size(24, 24);
         this.hangupButton.TabIndex = 1;
         this.hangupButton.UseVisualStyleBackColor = true;
         this.hangupButton.Click += new System.EventHandler(this.HangupButton_Click);
         // 
         // dismissButton
         // 
         this.dismissButton.Image = global::Addin.Dialing.Properties.Resources.Hide16;
         this.dismissButton.Location = new System.Drawing.Point(48, 0);
         this.dismissButton.Margin = new System.Windows.Forms.Padding(0);
         this.dismissButton.Name = "dismissButton";
         this.dismissButton.Size = new System.Drawing.Size(24, 24);
         this.dismissButton.TabIndex = 2;
         this.dismissButton.UseVisualStyleBackColor = true;
         this.dismissButton.Click += new System.EventHandler(this.DismissButton_Click);
         // 
         // controlTableLayoutPanel
         // 
         this.controlTableLayoutPanel.AutoSize = true;
         this.controlTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.controlTableLayoutPanel.BackColor = System.Drawing.SystemColors.Control;
         this.controlTableLayoutPanel.ColumnCount = 3;
         this.controlTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         this.controlTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         this.controlTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         this.controlTableLayoutPanel.Controls.Add(this.dismissButton, 2, 0);
         this.controlTableLayoutPanel.Controls.Add(this.makeCallButton, 0, 0);
         this.controlTableLayoutPanel.Controls.Add(this.hangupButton, 1, 0);
         this.controlTableLayoutPanel.Location = new System.Drawing.Point(307, 1);
         this.controlTableLayoutPanel.Name = "controlTableLayoutPanel";
         this.controlTableLayoutPanel.RowCount = 1;
         this.controlTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.controlTableLayoutPanel.Size = new System.Drawing.Size(72, 24);
         this.controlTableLayoutPanel.TabIndex = 2;
         this.controlTableLayoutPanel.SizeChanged += new System.EventHandler(this.controlTableLayoutPanel_SizeChanged);
         this.controlTableLayoutPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.controlTableLayoutPanel_Paint);
         // 
         // FocusDialingForm
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.BackColor = System.Drawing.Color.Magenta;
         this.ClientSize = new System.Drawing.Size(381, 77);
         this.Controls.Add(this.controlTableLayoutPanel);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
         this.Name = "FocusDialingForm";
         this.ShowIcon = false;
         this.ShowInTaskbar = false;
         this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
         this.Text = "FocusDialingForm";
         this.TransparencyKey = System.Drawing.Color.Magenta;
         this.Load += new System.EventHandler(this.FocusDialingForm_Load);
         this.SizeChanged += new System.EventHandler(this.FocusDialingForm_SizeChanged);
         this.Paint += new System.Windows.Forms.PaintEventHandler(this.FocusDialingForm_Paint);
         this.controlTableLayoutPanel.ResumeLayout(false);
         this.ResumeLayout(false);
         this.PerformLayout();
      }

      private System.Windows.Forms.Button makeCallButton;
      private System.Windows.Forms.Button hangupButton;
      private System.Windows.Forms.Button dismissButton;
      private System.Windows.Forms.TableLayoutPanel controlTableLayoutPanel;
   }
}
