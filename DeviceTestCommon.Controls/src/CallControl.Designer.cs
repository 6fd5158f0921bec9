namespace DeviceTestCommon.Controls
{
    partial class CallControl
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
            this.components = new System.ComponentModel.Container();
            this.callDetailsGroupBox = new System.Windows.Forms.GroupBox();
            this.tDir = new System.Windows.Forms.TextBox();
            this.tType = new System.Windows.Forms.TextBox();
            this.tId = new System.Windows.Forms.TextBox();
            this.tEvent = new System.Windows.Forms.TextBox();
            this.tStart = new System.Windows.Forms.TextBox();
            this.tCalledName = new System.Windows.Forms.TextBox();
            this.tCalledTel = new System.Windows.Forms.TextBox();
            this.tCallerName = new System.Windows.Forms.TextBox();
            this.tCallerTel = new System.Windows.Forms.TextBox();
            this.Label16 = new System.Windows.Forms.Label();
            this.Label15 = new System.Windows.Forms.Label();
            this.Label14 = new System.Windows.Forms.Label();
            this.Label13 = new System.Windows.Forms.Label();
            this.Label12 = new System.Windows.Forms.Label();
            this.Label11 = new System.Windows.Forms.Label();
            this.Label10 = new System.Windows.Forms.Label();
            this.Label9 = new System.Windows.Forms.Label();
            this.Label8 = new System.Windows.Forms.Label();
            this.callsGroupBox = new System.Windows.Forms.GroupBox();
            this.tCode = new System.Windows.Forms.ComboBox();
            this.tState = new System.Windows.Forms.ComboBox();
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
            this.bFeature = new System.Windows.Forms.Button();
            this.bSendDTMF = new System.Windows.Forms.Button();
            this.bDeflect = new System.Windows.Forms.Button();
            this.tTel2 = new System.Windows.Forms.TextBox();
            this.bPickup = new System.Windows.Forms.Button();
            this.bCompleteXfer = new System.Windows.Forms.Button();
            this.bConference = new System.Windows.Forms.Button();
            this.bCancelXfer = new System.Windows.Forms.Button();
            this.Label2 = new System.Windows.Forms.Label();
            this.Label3 = new System.Windows.Forms.Label();
            this.Label4 = new System.Windows.Forms.Label();
            this.callDetailsGroupBox.SuspendLayout();
            this.callsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.callsBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // callDetailsGroupBox
            // 
            this.callDetailsGroupBox.BackColor = System.Drawing.SystemColors.Control;
            this.callDetailsGroupBox.Controls.Add(this.tDir);
            this.callDetailsGroupBox.Controls.Add(this.tType);
            this.callDetailsGroupBox.Controls.Add(this.tId);
            this.callDetailsGroupBox.Controls.Add(this.tEvent);
            this.callDetailsGroupBox.Controls.Add(this.tStart);
            this.callDetailsGroupBox.Controls.Add(this.tCalledName);
            this.callDetailsGroupBox.Controls.Add(this.tCalledTel);
            this.callDetailsGroupBox.Controls.Add(this.tCallerName);
            this.callDetailsGroupBox.Controls.Add(this.tCallerTel);
            this.callDetailsGroupBox.Controls.Add(this.Label16);
            this.callDetailsGroupBox.Controls.Add(this.Label15);
            this.callDetailsGroupBox.Controls.Add(this.Label14);
            this.callDetailsGroupBox.Controls.Add(this.Label13);
            this.callDetailsGroupBox.Controls.Add(this.Label12);
            this.callDetailsGroupBox.Controls.Add(this.Label11);
            this.callDetailsGroupBox.Controls.Add(this.Label10);
            this.callDetailsGroupBox.Controls.Add(this.Label9);
            this.callDetailsGroupBox.Controls.Add(this.Label8);
            this.callDetailsGroupBox.ForeColor = System.Drawing.SystemColors.ControlText;
            this.callDetailsGroupBox.Location = new System.Drawing.Point(4, 178);
            this.callDetailsGroupBox.Name = "callDetailsGroupBox";
            this.callDetailsGroupBox.Padding = new System.Windows.Forms.Padding(0);
            this.callDetailsGroupBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.callDetailsGroupBox.Size = new System.Drawing.Size(449, 120);
            this.callDetailsGroupBox.TabIndex = 78;
            this.callDetailsGroupBox.TabStop = false;
            this.callDetailsGroupBox.Text = "Call";
            // 
            // tDir
            // 
            this.tDir.AcceptsReturn = true;
            this.tDir.BackColor = System.Drawing.SystemColors.Window;
            this.tDir.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.tDir.ForeColor = System.Drawing.SystemColors.WindowText;
            this.tDir.Location = new System.Drawing.Point(238, 39);
            this.tDir.MaxLength = 0;
            this.tDir.Name = "tDir";
            this.tDir.ReadOnly = true;
            this.tDir.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.tDir.Size = new System.Drawing.Size(82, 20);
            this.tDir.TabIndex = 62;
            // 
            // tType
            // 
            this.tType.AcceptsReturn = true;
            this.tType.BackColor = System.Drawing.SystemColors.Window;
            this.tType.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.tType.ForeColor = System.Drawing.SystemColors.WindowText;
            this.tType.Location = new System.Drawing.Point(367, 40);
            this.tType.MaxLength = 0;
            this.tType.Name = "tType";
            this.tType.ReadOnly = true;
            this.tType.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.tType.Size = new System.Drawing.Size(75, 20);
            this.tType.TabIndex = 60;
            // 
            // tId
            // 
            this.tId.AcceptsReturn = true;
            this.tId.BackColor = System.Drawing.SystemColors.Window;
            this.tId.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.tId.ForeColor = System.Drawing.SystemColors.WindowText;
            this.tId.Location = new System.Drawing.Point(79, 40);
            this.tId.MaxLength = 0;
            this.tId.Name = "tId";
            this.tId.ReadOnly = true;
            this.tId.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.tId.Size = new System.Drawing.Size(95, 20);
            this.tId.TabIndex = 58;
            // 
            // tEvent
            // 
            this.tEvent.AcceptsReturn = true;
            this.tEvent.BackColor = System.Drawing.SystemColors.Window;
            this.tEvent.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.tEvent.ForeColor = System.Drawing.SystemColors.WindowText;
            this.tEvent.Location = new System.Drawing.Point(238, 15);
            this.tEvent.MaxLength = 0;
            this.tEvent.Name = "tEvent";
            this.tEvent.ReadOnly = true;
            this.tEvent.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.tEvent.Size = new System.Drawing.Size(82, 20);
            this.tEvent.TabIndex = 56;
            // 
            // tStart
            // 
            this.tStart.AcceptsReturn = true;
            this.tStart.BackColor = System.Drawing.SystemColors.Window;
            this.tStart.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.tStart.ForeColor = System.Drawing.SystemColors.WindowText;
            this.tStart.Location = new System.Drawing.Point(80, 16);
            this.tStart.MaxLength = 0;
            this.tStart.Name = "tStart";
            this.tStart.ReadOnly = true;
            this.tStart.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.tStart.Size = new System.Drawing.Size(95, 20);
            this.tStart.TabIndex = 54;
            // 
            // tCalledName
            // 
            this.tCalledName.AcceptsReturn = true;
            this.tCalledName.BackColor = System.Drawing.SystemColors.Window;
            this.tCalledName.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.tCalledName.ForeColor = System.Drawing.SystemColors.WindowText;
            this.tCalledName.Location = new System.Drawing.Point(238, 88);
            this.tCalledName.MaxLength = 0;
            this.tCalledName.Name = "tCalledName";
            this.tCalledName.ReadOnly = true;
            this.tCalledName.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.tCalledName.Size = new System.Drawing.Size(204, 20);
            this.tCalledName.TabIndex = 52;
            // 
            // tCalledTel
            // 
            this.tCalledTel.AcceptsReturn = true;
            this.tCalledTel.BackColor = System.Drawing.SystemColors.Window;
            this.tCalledTel.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.tCalledTel.ForeColor = System.Drawing.SystemColors.WindowText;
            this.tCalledTel.Location = new System.Drawing.Point(79, 88);
            this.tCalledTel.MaxLength = 0;
            this.tCalledTel.Name = "tCalledTel";
            this.tCalledTel.ReadOnly = true;
            this.tCalledTel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.tCalledTel.Size = new System.Drawing.Size(95, 20);
            this.tCalledTel.TabIndex = 50;
            // 
            // tCallerName
            // 
            this.tCallerName.AcceptsReturn = true;
            this.tCallerName.BackColor = System.Drawing.SystemColors.Window;
            this.tCallerName.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.tCallerName.ForeColor = System.Drawing.SystemColors.WindowText;
            this.tCallerName.Location = new System.Drawing.Point(238, 64);
            this.tCallerName.MaxLength = 0;
            this.tCallerName.Name = "tCallerName";
            this.tCallerName.ReadOnly = true;
            this.tCallerName.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.tCallerName.Size = new System.Drawing.Size(204, 20);
            this.tCallerName.TabIndex = 48;
            // 
            // tCallerTel
            // 
            this.tCallerTel.AcceptsReturn = true;
            this.tCallerTel.BackColor = System.Drawing.SystemColors.Window;
            this.tCallerTel.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.tCallerTel.ForeColor = System.Drawing.SystemColors.WindowText;
            this.tCallerTel.Location = new System.Drawing.Point(79, 64);
            this.tCallerTel.MaxLength = 0;
            this.tCallerTel.Name = "tCallerTel";
            this.tCallerTel.ReadOnly = true;
            this.tCallerTel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.tCallerTel.Size = new System.Drawing.Size(95, 20);
            this.tCallerTel.TabIndex = 46;
            // 
            // Label16
            // 
            this.Label16.BackColor = System.Drawing.SystemColors.Control;
            this.Label16.Cursor = System.Windows.Forms.Cursors.Default;
            this.Label16.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Label16.Location = new System.Drawing.Point(190, 44);
            this.Label16.Name = "Label16";
            this.Label16.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.Label16.Size = new System.Drawing.Size(57, 17);
            this.Label16.TabIndex = 63;
            this.Label16.Text = "Dir:";
            // 
            // Label15
            // 
            this.Label15.BackColor = System.Drawing.SystemColors.Control;
            this.Label15.Cursor = System.Windows.Forms.Cursors.Default;
            this.Label15.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Label15.Location = new System.Drawing.Point(327, 44);
            this.Label15.Name = "Label15";
            this.Label15.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.Label15.Size = new System.Drawing.Size(57, 17);
            this.Label15.TabIndex = 61;
            this.Label15.Text = "Type:";
            // 
            // Label14
            // 
            this.Label14.BackColor = System.Drawing.SystemColors.Control;
            this.Label14.Cursor = System.Windows.Forms.Cursors.Default;
            this.Label14.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Label14.Location = new System.Drawing.Point(7, 44);
            this.Label14.Name = "Label14";
            this.Label14.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.Label14.Size = new System.Drawing.Size(105, 17);
            this.Label14.TabIndex = 59;
            this.Label14.Text = "Id:";
            // 
            // Label13
            // 
            this.Label13.BackColor = System.Drawing.SystemColors.Control;
            this.Label13.Cursor = System.Windows.Forms.Cursors.Default;
            this.Label13.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Label13.Location = new System.Drawing.Point(190, 19);
            this.Label13.Name = "Label13";
            this.Label13.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.Label13.Size = new System.Drawing.Size(105, 17);
            this.Label13.TabIndex = 57;
            this.Label13.Text = "State:";
            // 
            // Label12
            // 
            this.Label12.BackColor = System.Drawing.SystemColors.Control;
            this.Label12.Cursor = System.Windows.Forms.Cursors.Default;
            this.Label12.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Label12.Location = new System.Drawing.Point(8, 20);
            this.Label12.Name = "Label12";
            this.Label12.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.Label12.Size = new System.Drawing.Size(105, 17);
            this.Label12.TabIndex = 55;
            this.Label12.Text = "Start:";
            // 
            // Label11
            // 
            this.Label11.BackColor = System.Drawing.SystemColors.Control;
            this.Label11.Cursor = System.Windows.Forms.Cursors.Default;
            this.Label11.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Label11.Location = new System.Drawing.Point(189, 92);
            this.Label11.Name = "Label11";
            this.Label11.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.Label11.Size = new System.Drawing.Size(105, 17);
            this.Label11.TabIndex = 53;
            this.Label11.Text = "Name:";
            // 
            // Label10
            // 
            this.Label10.BackColor = System.Drawing.SystemColors.Control;
            this.Label10.Cursor = System.Windows.Forms.Cursors.Default;
            this.Label10.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Label10.Location = new System.Drawing.Point(7, 92);
            this.Label10.Name = "Label10";
            this.Label10.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.Label10.Size = new System.Drawing.Size(105, 17);
            this.Label10.TabIndex = 51;
            this.Label10.Text = "Called tel:";
            // 
            // Label9
            // 
            this.Label9.BackColor = System.Drawing.SystemColors.Control;
            this.Label9.Cursor = System.Windows.Forms.Cursors.Default;
            this.Label9.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Label9.Location = new System.Drawing.Point(189, 68);
            this.Label9.Name = "Label9";
            this.Label9.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.Label9.Size = new System.Drawing.Size(49, 17);
            this.Label9.TabIndex = 49;
            this.Label9.Text = "Name:";
            // 
            // Label8
            // 
            this.Label8.BackColor = System.Drawing.SystemColors.Control;
            this.Label8.Cursor = System.Windows.Forms.Cursors.Default;
            this.Label8.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Label8.Location = new System.Drawing.Point(7, 68);
            this.Label8.Name = "Label8";
            this.Label8.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.Label8.Size = new System.Drawing.Size(105, 17);
            this.Label8.TabIndex = 47;
            this.Label8.Text = "Caller tel:";
            // 
            // callsGroupBox
            // 
            this.callsGroupBox.BackColor = System.Drawing.SystemColors.Control;
            this.callsGroupBox.Controls.Add(this.tCode);
            this.callsGroupBox.Controls.Add(this.tState);
            this.callsGroupBox.Controls.Add(this.lCalls);
            this.callsGroupBox.Controls.Add(this.bAnswer);
            this.callsGroupBox.Controls.Add(this.bHold);
            this.callsGroupBox.Controls.Add(this.bUnhold);
            this.callsGroupBox.Controls.Add(this.bBlind);
            this.callsGroupBox.Controls.Add(this.bMakeCall);
            this.callsGroupBox.Controls.Add(this.tTel);
            this.callsGroupBox.Controls.Add(this.bSetupXfer);
            this.callsGroupBox.Controls.Add(this.bHangup);
            this.callsGroupBox.Controls.Add(this.bFeature);
            this.callsGroupBox.Controls.Add(this.bSendDTMF);
            this.callsGroupBox.Controls.Add(this.bDeflect);
            this.callsGroupBox.Controls.Add(this.tTel2);
            this.callsGroupBox.Controls.Add(this.bPickup);
            this.callsGroupBox.Controls.Add(this.bCompleteXfer);
            this.callsGroupBox.Controls.Add(this.bConference);
            this.callsGroupBox.Controls.Add(this.bCancelXfer);
            this.callsGroupBox.Controls.Add(this.Label2);
            this.callsGroupBox.Controls.Add(this.Label3);
            this.callsGroupBox.Controls.Add(this.Label4);
            this.callsGroupBox.ForeColor = System.Drawing.SystemColors.ControlText;
            this.callsGroupBox.Location = new System.Drawing.Point(3, 3);
            this.callsGroupBox.Name = "callsGroupBox";
            this.callsGroupBox.Padding = new System.Windows.Forms.Padding(0);
            this.callsGroupBox.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.callsGroupBox.Size = new System.Drawing.Size(449, 171);
            this.callsGroupBox.TabIndex = 77;
            this.callsGroupBox.TabStop = false;
            this.callsGroupBox.Text = "Calls";
            // 
            // tCode
            // 
            this.tCode.BackColor = System.Drawing.SystemColors.Window;
            this.tCode.Cursor = System.Windows.Forms.Cursors.Default;
            this.tCode.ForeColor = System.Drawing.SystemColors.WindowText;
            this.tCode.Items.AddRange(new object[] {
            "DND",
            "FORWARD"});
            this.tCode.Location = new System.Drawing.Point(83, 137);
            this.tCode.Name = "tCode";
            this.tCode.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.tCode.Size = new System.Drawing.Size(86, 21);
            this.tCode.TabIndex = 17;
            // 
            // tState
            // 
            this.tState.BackColor = System.Drawing.SystemColors.Window;
            this.tState.Cursor = System.Windows.Forms.Cursors.Default;
            this.tState.ForeColor = System.Drawing.SystemColors.WindowText;
            this.tState.Items.AddRange(new object[] {
            "OFF",
            "ON"});
            this.tState.Location = new System.Drawing.Point(175, 137);
            this.tState.Name = "tState";
            this.tState.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.tState.Size = new System.Drawing.Size(46, 21);
            this.tState.TabIndex = 72;
            this.tState.Text = "OFF";
            // 
            // lCalls
            // 
            this.lCalls.BackColor = System.Drawing.SystemColors.Window;
            this.lCalls.Cursor = System.Windows.Forms.Cursors.Default;
            this.lCalls.DataSource = this.callsBindingSource;
            this.lCalls.ForeColor = System.Drawing.SystemColors.WindowText;
            this.lCalls.Location = new System.Drawing.Point(11, 19);
            this.lCalls.Name = "lCalls";
            this.lCalls.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lCalls.Size = new System.Drawing.Size(209, 56);
            this.lCalls.TabIndex = 28;
            // 
            // bAnswer
            // 
            this.bAnswer.BackColor = System.Drawing.SystemColors.Control;
            this.bAnswer.Cursor = System.Windows.Forms.Cursors.Default;
            this.bAnswer.Enabled = false;
            this.bAnswer.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bAnswer.Location = new System.Drawing.Point(227, 13);
            this.bAnswer.Name = "bAnswer";
            this.bAnswer.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.bAnswer.Size = new System.Drawing.Size(65, 20);
            this.bAnswer.TabIndex = 27;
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
            this.bHold.Location = new System.Drawing.Point(227, 37);
            this.bHold.Name = "bHold";
            this.bHold.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.bHold.Size = new System.Drawing.Size(65, 20);
            this.bHold.TabIndex = 26;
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
            this.bUnhold.Location = new System.Drawing.Point(299, 37);
            this.bUnhold.Name = "bUnhold";
            this.bUnhold.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.bUnhold.Size = new System.Drawing.Size(65, 20);
            this.bUnhold.TabIndex = 25;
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
            this.bBlind.Location = new System.Drawing.Point(227, 114);
            this.bBlind.Name = "bBlind";
            this.bBlind.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.bBlind.Size = new System.Drawing.Size(65, 20);
            this.bBlind.TabIndex = 24;
            this.bBlind.Text = "Blind";
            this.bBlind.UseVisualStyleBackColor = true;
            this.bBlind.Click += new System.EventHandler(this.bBlind_Click);
            // 
            // bMakeCall
            // 
            this.bMakeCall.BackColor = System.Drawing.SystemColors.Control;
            this.bMakeCall.Cursor = System.Windows.Forms.Cursors.Default;
            this.bMakeCall.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bMakeCall.Location = new System.Drawing.Point(227, 90);
            this.bMakeCall.Name = "bMakeCall";
            this.bMakeCall.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.bMakeCall.Size = new System.Drawing.Size(65, 20);
            this.bMakeCall.TabIndex = 23;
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
            this.tTel.Location = new System.Drawing.Point(83, 90);
            this.tTel.MaxLength = 0;
            this.tTel.Name = "tTel";
            this.tTel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.tTel.Size = new System.Drawing.Size(137, 20);
            this.tTel.TabIndex = 22;
            this.tTel.Text = "0800123456";
            // 
            // bSetupXfer
            // 
            this.bSetupXfer.BackColor = System.Drawing.SystemColors.Control;
            this.bSetupXfer.Cursor = System.Windows.Forms.Cursors.Default;
            this.bSetupXfer.Enabled = false;
            this.bSetupXfer.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bSetupXfer.Location = new System.Drawing.Point(298, 90);
            this.bSetupXfer.Name = "bSetupXfer";
            this.bSetupXfer.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.bSetupXfer.Size = new System.Drawing.Size(73, 20);
            this.bSetupXfer.TabIndex = 21;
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
            this.bHangup.Location = new System.Drawing.Point(299, 13);
            this.bHangup.Name = "bHangup";
            this.bHangup.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.bHangup.Size = new System.Drawing.Size(65, 20);
            this.bHangup.TabIndex = 19;
            this.bHangup.Text = "Hangup";
            this.bHangup.UseVisualStyleBackColor = true;
            this.bHangup.Click += new System.EventHandler(this.bHangup_Click);
            // 
            // bFeature
            // 
            this.bFeature.BackColor = System.Drawing.SystemColors.Control;
            this.bFeature.Cursor = System.Windows.Forms.Cursors.Default;
            this.bFeature.Enabled = false;
            this.bFeature.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bFeature.Location = new System.Drawing.Point(227, 138);
            this.bFeature.Name = "bFeature";
            this.bFeature.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.bFeature.Size = new System.Drawing.Size(65, 20);
            this.bFeature.TabIndex = 18;
            this.bFeature.Text = "Feature";
            this.bFeature.UseVisualStyleBackColor = true;
            this.bFeature.Click += new System.EventHandler(this.bFeature_Click);
            // 
            // bSendDTMF
            // 
            this.bSendDTMF.BackColor = System.Drawing.SystemColors.Control;
            this.bSendDTMF.Cursor = System.Windows.Forms.Cursors.Default;
            this.bSendDTMF.Enabled = false;
            this.bSendDTMF.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bSendDTMF.Location = new System.Drawing.Point(298, 138);
            this.bSendDTMF.Name = "bSendDTMF";
            this.bSendDTMF.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.bSendDTMF.Size = new System.Drawing.Size(73, 20);
            this.bSendDTMF.TabIndex = 16;
            this.bSendDTMF.Text = "SendDTMF";
            this.bSendDTMF.UseVisualStyleBackColor = true;
            this.bSendDTMF.Click += new System.EventHandler(this.bSendDTMF_Click);
            // 
            // bDeflect
            // 
            this.bDeflect.BackColor = System.Drawing.SystemColors.Control;
            this.bDeflect.Cursor = System.Windows.Forms.Cursors.Default;
            this.bDeflect.Enabled = false;
            this.bDeflect.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bDeflect.Location = new System.Drawing.Point(298, 114);
            this.bDeflect.Name = "bDeflect";
            this.bDeflect.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.bDeflect.Size = new System.Drawing.Size(73, 20);
            this.bDeflect.TabIndex = 15;
            this.bDeflect.Text = "Deflect";
            this.bDeflect.UseVisualStyleBackColor = true;
            this.bDeflect.Click += new System.EventHandler(this.bDeflect_Click);
            // 
            // tTel2
            // 
            this.tTel2.AcceptsReturn = true;
            this.tTel2.BackColor = System.Drawing.SystemColors.Window;
            this.tTel2.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.tTel2.ForeColor = System.Drawing.SystemColors.WindowText;
            this.tTel2.Location = new System.Drawing.Point(83, 115);
            this.tTel2.MaxLength = 0;
            this.tTel2.Name = "tTel2";
            this.tTel2.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.tTel2.Size = new System.Drawing.Size(137, 20);
            this.tTel2.TabIndex = 14;
            this.tTel2.Text = "0800123456";
            // 
            // bPickup
            // 
            this.bPickup.BackColor = System.Drawing.SystemColors.Control;
            this.bPickup.Cursor = System.Windows.Forms.Cursors.Default;
            this.bPickup.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bPickup.Location = new System.Drawing.Point(381, 114);
            this.bPickup.Name = "bPickup";
            this.bPickup.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.bPickup.Size = new System.Drawing.Size(65, 20);
            this.bPickup.TabIndex = 13;
            this.bPickup.Text = "Pickup";
            this.bPickup.UseVisualStyleBackColor = true;
            this.bPickup.Click += new System.EventHandler(this.bPickup_Click);
            // 
            // bCompleteXfer
            // 
            this.bCompleteXfer.BackColor = System.Drawing.SystemColors.Control;
            this.bCompleteXfer.Cursor = System.Windows.Forms.Cursors.Default;
            this.bCompleteXfer.Enabled = false;
            this.bCompleteXfer.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bCompleteXfer.Location = new System.Drawing.Point(227, 61);
            this.bCompleteXfer.Name = "bCompleteXfer";
            this.bCompleteXfer.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.bCompleteXfer.Size = new System.Drawing.Size(65, 20);
            this.bCompleteXfer.TabIndex = 12;
            this.bCompleteXfer.Text = "CompleteXf";
            this.bCompleteXfer.UseVisualStyleBackColor = true;
            this.bCompleteXfer.Click += new System.EventHandler(this.bCompleteXfer_Click);
            // 
            // bConference
            // 
            this.bConference.BackColor = System.Drawing.SystemColors.Control;
            this.bConference.Cursor = System.Windows.Forms.Cursors.Default;
            this.bConference.Enabled = false;
            this.bConference.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bConference.Location = new System.Drawing.Point(372, 61);
            this.bConference.Name = "bConference";
            this.bConference.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.bConference.Size = new System.Drawing.Size(74, 20);
            this.bConference.TabIndex = 11;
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
            this.bCancelXfer.Location = new System.Drawing.Point(371, 37);
            this.bCancelXfer.Name = "bCancelXfer";
            this.bCancelXfer.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.bCancelXfer.Size = new System.Drawing.Size(75, 20);
            this.bCancelXfer.TabIndex = 9;
            this.bCancelXfer.Text = "CancelXfer";
            this.bCancelXfer.UseVisualStyleBackColor = true;
            this.bCancelXfer.Click += new System.EventHandler(this.bCancelXfer_Click);
            // 
            // Label2
            // 
            this.Label2.BackColor = System.Drawing.SystemColors.Control;
            this.Label2.Cursor = System.Windows.Forms.Cursors.Default;
            this.Label2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Label2.Location = new System.Drawing.Point(11, 94);
            this.Label2.Name = "Label2";
            this.Label2.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.Label2.Size = new System.Drawing.Size(105, 17);
            this.Label2.TabIndex = 31;
            this.Label2.Text = "Tel:";
            // 
            // Label3
            // 
            this.Label3.BackColor = System.Drawing.SystemColors.Control;
            this.Label3.Cursor = System.Windows.Forms.Cursors.Default;
            this.Label3.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Label3.Location = new System.Drawing.Point(11, 142);
            this.Label3.Name = "Label3";
            this.Label3.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.Label3.Size = new System.Drawing.Size(105, 17);
            this.Label3.TabIndex = 30;
            this.Label3.Text = "Code:";
            // 
            // Label4
            // 
            this.Label4.BackColor = System.Drawing.SystemColors.Control;
            this.Label4.Cursor = System.Windows.Forms.Cursors.Default;
            this.Label4.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Label4.Location = new System.Drawing.Point(11, 118);
            this.Label4.Name = "Label4";
            this.Label4.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.Label4.Size = new System.Drawing.Size(105, 17);
            this.Label4.TabIndex = 29;
            this.Label4.Text = "Tel:";
            // 
            // CallControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.callDetailsGroupBox);
            this.Controls.Add(this.callsGroupBox);
            this.Enabled = false;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "CallControl";
            this.Size = new System.Drawing.Size(456, 301);
            this.callDetailsGroupBox.ResumeLayout(false);
            this.callDetailsGroupBox.PerformLayout();
            this.callsGroupBox.ResumeLayout(false);
            this.callsGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.callsBindingSource)).EndInit();
            this.ResumeLayout(false);

        }

        public System.Windows.Forms.GroupBox callDetailsGroupBox;
        public System.Windows.Forms.TextBox tDir;
        public System.Windows.Forms.TextBox tType;
        public System.Windows.Forms.TextBox tId;
        public System.Windows.Forms.TextBox tEvent;
        public System.Windows.Forms.TextBox tStart;
        public System.Windows.Forms.TextBox tCalledName;
        public System.Windows.Forms.TextBox tCalledTel;
        public System.Windows.Forms.TextBox tCallerName;
        public System.Windows.Forms.TextBox tCallerTel;
        public System.Windows.Forms.Label Label16;
        public System.Windows.Forms.Label Label15;
        public System.Windows.Forms.Label Label14;
        public System.Windows.Forms.Label Label13;
        public System.Windows.Forms.Label Label12;
        public System.Windows.Forms.Label Label11;
        public System.Windows.Forms.Label Label10;
        public System.Windows.Forms.Label Label9;
        public System.Windows.Forms.Label Label8;
        public System.Windows.Forms.ComboBox tCode;
        public System.Windows.Forms.ComboBox tState;
        public System.Windows.Forms.ListBox lCalls;
        public System.Windows.Forms.Button bAnswer;
        public System.Windows.Forms.Button bHold;
        public System.Windows.Forms.Button bUnhold;
        public System.Windows.Forms.Button bBlind;
        public System.Windows.Forms.Button bMakeCall;
        public System.Windows.Forms.TextBox tTel;
        public System.Windows.Forms.Button bSetupXfer;
        public System.Windows.Forms.Button bHangup;
        public System.Windows.Forms.Button bFeature;
        public System.Windows.Forms.Button bSendDTMF;
        public System.Windows.Forms.Button bDeflect;
        public System.Windows.Forms.TextBox tTel2;
        public System.Windows.Forms.Button bPickup;
        public System.Windows.Forms.Button bCompleteXfer;
        public System.Windows.Forms.Button bConference;
        public System.Windows.Forms.Button bCancelXfer;
        public System.Windows.Forms.Label Label2;
        public System.Windows.Forms.Label Label3;
        public System.Windows.Forms.Label Label4;
        private System.Windows.Forms.BindingSource callsBindingSource;
        private System.Windows.Forms.GroupBox callsGroupBox;
    }
}
