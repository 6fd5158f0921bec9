/*
 * Lays out the phone form: a call list bound to callsBindingSource, a row of call-action buttons
 * that start disabled until the data bindings enable them, number boxes, simulation buttons and a
 * 2000 ms timer for the stress cycle.
 */
namespace Device.Demo
{
   using System;
   using System.ComponentModel;
   using System.Drawing;
   using System.Windows.Forms;

   public partial class PhoneForm : Form
   {
      private IContainer components;
      public ListBox lCalls;
      public Button bAnswer;
      public Button bHold;
      public Button bUnhold;
      public Button bBlind;
      public Button bMakeCall;
      public TextBox tTel;
      public Button bSetupXfer;
      public Button bHangup;
      public Button bDeflect;
      public Button bCompleteXfer;
      public Button bConference;
      public Button bCancelXfer;
      public Label Label2;
      public Button bIncoming;
      public Button bAnswered;
      private BindingSource callsBindingSource;
      private CheckBox onlineCheckBox;
      public Button MissedButton;
      private Timer timer1;
      public Button button1;
      public Button button2;
      public TextBox MyTelTextBox;
      public Label label1;
      public Button ReloadButton;

      /// <summary>
      /// The components container owns the binding source and the timer, so disposing it releases
      /// both with the form.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && this.components != null)
            this.components.Dispose();
         base.Dispose(disposing);
      }

      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PhoneForm));
         this.lCalls = new System.Windows.Forms.ListBox();
         this.callsBindingSource = new System.Windows.Forms.BindingSource(this.components);
         this.bAnswer = new System.Windows.Forms.Button();
         this.bHold = new System.Windows.Forms.Button();
         this.bUnhold = new System.Windows.Forms.Button();
         this.bBlind = new System.Windows.Forms.Button();
         this.bMakeCall = new System.Windows.Forms.Button();
         this.tTel = new System.Windows.Forms.TextBox();
         this.bSetupXfer = new System.Windows.Forms.Button();
         this.bHangup = new System.Windows.Forms.Button();
         this.bDeflect = new System.Windows.Forms.Button();
         this.bCompleteXfer = new System.Windows.Forms.Button();
         this.bConference = new System.Windows.Forms.Button();
         this.bCancelXfer = new System.Windows.Forms.Button();
         this.Label2 = new System.Windows.Forms.Label();
         this.bIncoming = new System.Windows.Forms.Button();
         this.bAnswered = new System.Windows.Forms.Button();
         this.onlineCheckBox = new System.Windows.Forms.CheckBox();
         this.MissedButton = new System.Windows.Forms.Button();
         this.timer1 = new System.Windows.Forms.Timer(this.components);
         this.button1 = new System.Windows.Forms.Button();
         this.button2 = new System.Windows.Forms.Button();
         this.MyTelTextBox = new System.Windows.Forms.TextBox();
         this.label1 = new System.Windows.Forms.Label();
         this.ReloadButton = new System.Windows.Forms.Button();
         ((System.ComponentModel.ISupportInitialize)(this.callsBindingSource)).BeginInit();
         this.SuspendLayout();
         // 
         // lCalls
         // 
         this.lCalls.BackColor = System.Drawing.SystemColors.Window;
         this.lCalls.Cursor = System.Windows.Forms.Cursors.Default;
         this.lCalls.DataSource = this.callsBindingSource;
         this.lCalls.ForeColor = System.Drawing.SystemColors.WindowText;
         this.lCalls.IntegralHeight = false;
         this.lCalls.ItemHeight = 15;
         this.lCalls.Location = new System.Drawing.Point(7, 11);
         this.lCalls.Name = "lCalls";
         this.lCalls.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.lCalls.Size = new System.Drawing.Size(338, 51);
         this.lCalls.TabIndex = 90;
         // 
         // bAnswer
         // 
         this.bAnswer.BackColor = System.Drawing.SystemColors.Control;
         this.bAnswer.Cursor = System.Windows.Forms.Cursors.Default;
         this.bAnswer.Enabled = false;
         this.bAnswer.ForeColor = System.Drawing.SystemColors.ControlText;
         this.bAnswer.Location = new System.Drawing.Point(349, 10);
         this.bAnswer.Name = "bAnswer";
         this.bAnswer.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.bAnswer.Size = new System.Drawing.Size(80, 25);
         this.bAnswer.TabIndex = 89;
         this.bAnswer.Text = "Answer";
         this.bAnswer.UseVisualStyleBackColor = true;
         this.bAnswer.Click += new System.EventHandler(this.bAnswer_Click);
         // 
         // bHold
         // 
         this.bHold.BackColor = System.Drawing.SystemColors.Control;
         this.bHold.Cursor = System.Windows.Forms.Cursors.Default;
         this.bHold.Enabled = false;
         this.bHold.ForeColor = System.Drawing.SystemColors.ControlText;
         this.bHold.Location = new System.Drawing.Point(349, 66);
         this.bHold.Name = "bHold";
         this.bHold.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.bHold.Size = new System.Drawing.Size(80, 25);
         this.bHold.TabIndex = 88;
         this.bHold.Text = "Hold";
         this.bHold.UseVisualStyleBackColor = true;
         this.bHold.Click += new System.EventHandler(this.bHold_Click);
         // 
         // bUnhold
         // 
         this.bUnhold.BackColor = System.Drawing.SystemColors.Control;
         this.bUnhold.Cursor = System.Windows.Forms.Cursors.Default;
         this.bUnhold.Enabled = false;
         this.bUnhold.ForeColor = System.Drawing.SystemColors.ControlText;
         this.bUnhold.Location = new System.Drawing.Point(349, 94);
         this.bUnhold.Name = "bUnhold";
         this.bUnhold.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.bUnhold.Size = new System.Drawing.Size(80, 25);
         this.bUnhold.TabIndex = 87;
         this.bUnhold.Text = "Unhold";
         this.bUnhold.UseVisualStyleBackColor = true;
         this.bUnhold.Click += new System.EventHandler(this.bUnhold_Click);
         // 
         // bBlind
         // 
         this.bBlind.BackColor = System.Drawing.SystemColors.Control;
         this.bBlind.Cursor = System.Windows.Forms.Cursors.Default;
         this.bBlind.Enabled = false;
         this.bBlind.ForeColor = System.Drawing.SystemColors.ControlText;
         this.bBlind.Location = new System.Drawing.Point(100, 94);
         this.bBlind.Name = "bBlind";
         this.bBlind.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.bBlind.Size = new System.Drawing.Size(80, 25);
         this.bBlind.TabIndex = 86;
         this.bBlind.Text = "Blind";
         this.bBlind.UseVisualStyleBackColor = true;
         this.bBlind.Click += new System.EventHandler(this.bBlind_Click);
         // 
         // bMakeCall
         // 
         this.bMakeCall.BackColor = System.Drawing.SystemColors.Control;
         this.bMakeCall.Cursor = System.Windows.Forms.Cursors.Default;
         this.bMakeCall.ForeColor = System.Drawing.SystemColors.ControlText;
         this.bMakeCall.Location = new System.Drawing.Point(266, 66);
         this.bMakeCall.Name = "bMakeCall";
         this.bMakeCall.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.bMakeCall.Size = new System.Drawing.Size(80, 25);
         this.bMakeCall.TabIndex = 85;
         this.bMakeCall.Text = "MakeCall";
         this.bMakeCall.UseVisualStyleBackColor = true;
         this.bMakeCall.Click += new System.EventHandler(this.bMakeCall_Click);
         // 
         // tTel
         // 
         this.tTel.AcceptsReturn = true;
         this.tTel.BackColor = System.Drawing.SystemColors.Window;
         this.tTel.Cursor = System.Windows.Forms.Cursors.IBeam;
         this.tTel.ForeColor = System.Drawing.SystemColors.WindowText;
         this.tTel.Location = new System.Drawing.Point(183, 66);
         this.tTel.MaxLength = 0;
         this.tTel.Name = "tTel";
         this.tTel.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.tTel.Size = new System.Drawing.Size(79, 23);
         this.tTel.TabIndex = 84;
         this.tTel.Text = "0800555010";
         // 
         // bSetupXfer
         // 
         this.bSetupXfer.BackColor = System.Drawing.SystemColors.Control;
         this.bSetupXfer.Cursor = System.Windows.Forms.Cursors.Default;
         this.bSetupXfer.Enabled = false;
         this.bSetupXfer.ForeColor = System.Drawing.SystemColors.ControlText;
         this.bSetupXfer.Location = new System.Drawing.Point(183, 94);
         this.bSetupXfer.Name = "bSetupXfer";
         this.bSetupXfer.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.bSetupXfer.Size = new System.Drawing.Size(80, 25);
         this.bSetupXfer.TabIndex = 83;
         this.bSetupXfer.Text = "SetupXfer";
         this.bSetupXfer.UseVisualStyleBackColor = true;
         this.bSetupXfer.Click += new System.EventHandler(this.bSetupXfer_Click);
         // 
         // bHangup
         // 
         this.bHangup.BackColor = System.Drawing.SystemColors.Control;
         this.bHangup.Cursor = System.Windows.Forms.Cursors.Default;
         this.bHangup.Enabled = false;
         this.bHangup.ForeColor = System.Drawing.SystemColors.ControlText;
         this.bHangup.Location = new System.Drawing.Point(349, 38);
         this.bHangup.Name = "bHangup";
         this.bHangup.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.bHangup.Size = new System.Drawing.Size(80, 25);
         this.bHangup.TabIndex = 82;
         this.bHangup.Text = "Hangup";
         this.bHangup.UseVisualStyleBackColor = true;
         this.bHangup.Click += new System.EventHandler(this.bHangup_Click);
         // 
         // bDeflect
         // 
         this.bDeflect.BackColor = System.Drawing.SystemColors.Control;
         this.bDeflect.Cursor = System.Windows.Forms.Cursors.Default;
         this.bDeflect.Enabled = false;
         this.bDeflect.ForeColor = System.Drawing.SystemColors.ControlText;
         this.bDeflect.Location = new System.Drawing.Point(266, 94);
         this.bDeflect.Name = "bDeflect";
         this.bDeflect.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.bDeflect.Size = new System.Drawing.Size(80, 25);
         this.bDeflect.TabIndex = 78;
         this.bDeflect.Text = "Deflect";
         this.bDeflect.UseVisualStyleBackColor = true;
         this.bDeflect.Click += new System.EventHandler(this.bDeflect_Click);
         // 
         // bCompleteXfer
         // 
         this.bCompleteXfer.BackColor = System.Drawing.SystemColors.Control;
         this.bCompleteXfer.Cursor = System.Windows.Forms.Cursors.Default;
         this.bCompleteXfer.Enabled = false;
         this.bCompleteXfer.ForeColor = System.Drawing.SystemColors.ControlText;
         this.bCompleteXfer.Location = new System.Drawing.Point(100, 122);
         this.bCompleteXfer.Name = "bCompleteXfer";
         this.bCompleteXfer.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.bCompleteXfer.Size = new System.Drawing.Size(80, 25);
         this.bCompleteXfer.TabIndex = 75;
         this.bCompleteXfer.Text = "Complete";
         this.bCompleteXfer.UseVisualStyleBackColor = true;
         this.bCompleteXfer.Click += new System.EventHandler(this.bCompleteXfer_Click);
         // 
         // bConference
         // 
         this.bConference.BackColor = System.Drawing.SystemColors.Control;
         this.bConference.Cursor = System.Windows.Forms.Cursors.Default;
         this.bConference.Enabled = false;
         this.bConference.ForeColor = System.Drawing.SystemColors.ControlText;
         this.bConference.Location = new System.Drawing.Point(266, 122);
         this.bConference.Name = "bConference";
         this.bConference.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.bConference.Size = new System.Drawing.Size(80, 25);
         this.bConference.TabIndex = 74;
         this.bConference.Text = "Conference";
         this.bConference.UseVisualStyleBackColor = true;
         this.bConference.Click += new System.EventHandler(this.bConference_Click);
         // 
         // bCancelXfer
         // 
         this.bCancelXfer.BackColor = System.Drawing.SystemColors.Control;
         this.bCancelXfer.Cursor = System.Windows.Forms.Cursors.Default;
         this.bCancelXfer.Enabled = false;
         this.bCancelXfer.ForeColor = System.Drawing.SystemColors.ControlText;
         this.bCancelXfer.Location = new System.Drawing.Point(183, 122);
         this.bCancelXfer.Name = "bCancelXfer";
         this.bCancelXfer.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.bCancelXfer.Size = new System.Drawing.Size(80, 25);
         this.bCancelXfer.TabIndex = 73;
         this.bCancelXfer.Text = "Cancel";
         this.bCancelXfer.UseVisualStyleBackColor = true;
         this.bCancelXfer.Click += new System.EventHandler(this.bCancelXfer_Click);
         // 
         // Label2
         // 
         this.Label2.BackColor = System.Drawing.SystemColors.Control;
         this.Label2.Cursor = System.Windows.Forms.Cursors.Default;
         this.Label2.ForeColor = System.Drawing.SystemColors.ControlText;
         this.Label2.Location = new System.Drawing.Point(97, 69);
         this.Label2.Name = "Label2";
         this.Label2.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.Label2.Size = new System.Drawing.Size(80, 20);
         this.Label2.TabIndex = 93;
         this.Label2.Text = "Tel:";
         this.Label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
         // 
         // bIncoming
         // 
         this.bIncoming.BackColor = System.Drawing.SystemColors.Control;
         this.bIncoming.Cursor = System.Windows.Forms.Cursors.Default;
         this.bIncoming.ForeColor = System.Drawing.Color.Firebrick;
         this.bIncoming.Location = new System.Drawing.Point(7, 66);
         this.bIncoming.Name = "bIncoming";
         this.bIncoming.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.bIncoming.Size = new System.Drawing.Size(80, 25);
         this.bIncoming.TabIndex = 94;
         this.bIncoming.Text = "Incoming";
         this.bIncoming.UseVisualStyleBackColor = true;
         this.bIncoming.Click += new System.EventHandler(this.bIncoming_Click);
         // 
         // bAnswered
         // 
         this.bAnswered.BackColor = System.Drawing.SystemColors.Control;
         this.bAnswered.Cursor = System.Windows.Forms.Cursors.Default;
         this.bAnswered.ForeColor = System.Drawing.Color.Firebrick;
         this.bAnswered.Location = new System.Drawing.Point(7, 94);
         this.bAnswered.Name = "bAnswered";
         this.bAnswered.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.bAnswered.Size = new System.Drawing.Size(80, 25);
         this.bAnswered.TabIndex = 95;
         this.bAnswered.Text = "Answered";
         this.bAnswered.UseVisualStyleBackColor = true;
         this.bAnswered.Click += new System.EventHandler(this.bAnswered_Click);
         // 
         // onlineCheckBox
         // 
         this.onlineCheckBox.Appearance = System.Windows.Forms.Appearance.Button;
         this.onlineCheckBox.BackColor = System.Drawing.Color.Lime;
         this.onlineCheckBox.Checked = true;
         this.onlineCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
         this.onlineCheckBox.Font = new System.Drawing.Font("Segoe UI Semibold", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
         this.onlineCheckBox.Location = new System.Drawing.Point(349, 122);
         this.onlineCheckBox.Name = "onlineCheckBox";
         this.onlineCheckBox.Size = new System.Drawing.Size(80, 25);
         this.onlineCheckBox.TabIndex = 96;
         this.onlineCheckBox.Text = "Online";
         this.onlineCheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
         this.onlineCheckBox.UseVisualStyleBackColor = false;
         this.onlineCheckBox.CheckedChanged += new System.EventHandler(this.onlineCheckBox_CheckedChanged);
         // 
         // MissedButton
         // 
         this.MissedButton.BackColor = System.Drawing.SystemColors.Control;
         this.MissedButton.Cursor = System.Windows.Forms.Cursors.Default;
         this.MissedButton.ForeColor = System.Drawing.Color.Firebrick;
         this.MissedButton.Location = new System.Drawing.Point(7, 122);
         this.MissedButton.Name = "MissedButton";
         this.MissedButton.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.MissedButton.Size = new System.Drawing.Size(80, 25);
         this.MissedButton.TabIndex = 97;
         this.MissedButton.Text = "Missed";
         this.MissedButton.UseVisualStyleBackColor = true;
         this.MissedButton.Click += new System.EventHandler(this.MissedButton_Click);
         // 
         // timer1
         // 
         this.timer1.Interval = 2000;
         this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
         // 
         // button1
         // 
         this.button1.BackColor = System.Drawing.Color.Red;
         this.button1.Cursor = System.Windows.Forms.Cursors.Default;
         this.button1.ForeColor = System.Drawing.Color.White;
         this.button1.Location = new System.Drawing.Point(7, 153);
         this.button1.Name = "button1";
         this.button1.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.button1.Size = new System.Drawing.Size(80, 25);
         this.button1.TabIndex = 98;
         this.button1.Text = "Stress test";
         this.button1.UseVisualStyleBackColor = false;
         this.button1.Click += new System.EventHandler(this.button1_Click);
         // 
         // button2
         // 
         this.button2.BackColor = System.Drawing.SystemColors.ActiveCaption;
         this.button2.Cursor = System.Windows.Forms.Cursors.Default;
         this.button2.ForeColor = System.Drawing.SystemColors.ControlText;
         this.button2.Location = new System.Drawing.Point(100, 153);
         this.button2.Name = "button2";
         this.button2.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.button2.Size = new System.Drawing.Size(80, 25);
         this.button2.TabIndex = 99;
         this.button2.Text = "Meeting";
         this.button2.UseVisualStyleBackColor = false;
         this.button2.Click += new System.EventHandler(this.button2_Click);
         // 
         // MyTelTextBox
         // 
         this.MyTelTextBox.AcceptsReturn = true;
         this.MyTelTextBox.BackColor = System.Drawing.SystemColors.Window;
         this.MyTelTextBox.Cursor = System.Windows.Forms.Cursors.IBeam;
         this.MyTelTextBox.ForeColor = System.Drawing.SystemColors.WindowText;
         this.MyTelTextBox.Location = new System.Drawing.Point(267, 155);
         this.MyTelTextBox.MaxLength = 0;
         this.MyTelTextBox.Name = "MyTelTextBox";
         this.MyTelTextBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.MyTelTextBox.Size = new System.Drawing.Size(79, 23);
         this.MyTelTextBox.TabIndex = 100;
         // 
         // label1
         // 
         this.label1.BackColor = System.Drawing.SystemColors.Control;
         this.label1.Cursor = System.Windows.Forms.Cursors.Default;
         this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
         this.label1.Location = new System.Drawing.Point(181, 158);
         this.label1.Name = "label1";
         this.label1.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.label1.Size = new System.Drawing.Size(80, 20);
         this.label1.TabIndex = 101;
         this.label1.Text = "My Tel:";
         this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
         // 
         // ReloadButton
         // 
         this.ReloadButton.BackColor = System.Drawing.SystemColors.Control;
         this.ReloadButton.Cursor = System.Windows.Forms.Cursors.Default;
         this.ReloadButton.ForeColor = System.Drawing.SystemColors.ControlText;
         this.ReloadButton.Location = new System.Drawing.Point(349, 153);
         this.ReloadButton.Name = "ReloadButton";
         this.ReloadButton.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.ReloadButton.Size = new System.Drawing.Size(80, 25);
         this.ReloadButton.TabIndex = 102;
         this.ReloadButton.Text = "Reload";
         this.ReloadButton.UseVisualStyleBackColor = true;
         this.ReloadButton.Click += new System.EventHandler(this.ReloadButton_Click);
         // 
         // PhoneForm
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.ClientSize = new System.Drawing.Size(438, 198);
         this.ControlBox = false;
         this.Controls.Add(this.ReloadButton);
         this.Controls.Add(this.MyTelTextBox);
         this.Controls.Add(this.label1);
         this.Controls.Add(this.button2);
         this.Controls.Add(this.button1);
         this.Controls.Add(this.MissedButton);
         this.Controls.Add(this.onlineCheckBox);
         this.Controls.Add(this.bAnswered);
         this.Controls.Add(this.bIncoming);
         this.Controls.Add(this.lCalls);
         this.Controls.Add(this.bAnswer);
         this.Controls.Add(this.bHold);
         this.Controls.Add(this.bUnhold);
         this.Controls.Add(this.bBlind);
         this.Controls.Add(this.bMakeCall);
         this.Controls.Add(this.tTel);
         this.Controls.Add(this.bSetupXfer);
         this.Controls.Add(this.bHangup);
         this.Controls.Add(this.bDeflect);
         this.Controls.Add(this.bCompleteXfer);
         this.Controls.Add(this.bConference);
         this.Controls.Add(this.bCancelXfer);
         this.Controls.Add(this.Label2);
         this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
         this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
         this.MaximizeBox = false;
         this.Name = "PhoneForm";
         this.Text = "Demo device";
         this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PhoneForm_FormClosed);
         this.Load += new System.EventHandler(this.PhoneForm_Load);
         this.VisibleChanged += new System.EventHandler(this.PhoneForm_VisibleChanged);
         ((System.ComponentModel.ISupportInitialize)(this.callsBindingSource)).EndInit();
         this.ResumeLayout(false);
         this.PerformLayout();

      }
   }
}
