namespace CrmAddins.Telleren
{
    partial class CallActivityForm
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
            CallIdTextBox = new System.Windows.Forms.TextBox();
            label1 = new System.Windows.Forms.Label();
            CausesActivityComboBox = new System.Windows.Forms.ComboBox();
            label2 = new System.Windows.Forms.Label();
            label3 = new System.Windows.Forms.Label();
            DirectionComboBox = new System.Windows.Forms.ComboBox();
            label4 = new System.Windows.Forms.Label();
            ExtraDataTextBox = new System.Windows.Forms.TextBox();
            label5 = new System.Windows.Forms.Label();
            label6 = new System.Windows.Forms.Label();
            StartDateTimePicker = new System.Windows.Forms.DateTimePicker();
            DurationTextBox = new System.Windows.Forms.TextBox();
            CallerGroupBox = new System.Windows.Forms.GroupBox();
            label15 = new System.Windows.Forms.Label();
            CallerDeptTextBox = new System.Windows.Forms.TextBox();
            label14 = new System.Windows.Forms.Label();
            CallerDialStringTextBox = new System.Windows.Forms.TextBox();
            label13 = new System.Windows.Forms.Label();
            CallerDisplayNameTextBox = new System.Windows.Forms.TextBox();
            label12 = new System.Windows.Forms.Label();
            CallerDisplayTelTextBox = new System.Windows.Forms.TextBox();
            label11 = new System.Windows.Forms.Label();
            CallerEmailTextBox = new System.Windows.Forms.TextBox();
            label10 = new System.Windows.Forms.Label();
            CallerFirstNameTextBox = new System.Windows.Forms.TextBox();
            label9 = new System.Windows.Forms.Label();
            CallerLastNameTextBox = new System.Windows.Forms.TextBox();
            label8 = new System.Windows.Forms.Label();
            CallerGroupIdTextBox = new System.Windows.Forms.TextBox();
            label7 = new System.Windows.Forms.Label();
            CallerDdiTextBox = new System.Windows.Forms.TextBox();
            CallerCausedActivityCheckBox = new System.Windows.Forms.CheckBox();
            CallerIsExternalCheckBox = new System.Windows.Forms.CheckBox();
            CompletedCheckBox = new System.Windows.Forms.CheckBox();
            AnsweredCheckBox = new System.Windows.Forms.CheckBox();
            CalledGroupBox = new System.Windows.Forms.GroupBox();
            label16 = new System.Windows.Forms.Label();
            CalledDeptTextBox = new System.Windows.Forms.TextBox();
            label17 = new System.Windows.Forms.Label();
            CalledDialStringTextBox = new System.Windows.Forms.TextBox();
            label18 = new System.Windows.Forms.Label();
            CalledDisplayNameTextBox = new System.Windows.Forms.TextBox();
            label19 = new System.Windows.Forms.Label();
            CalledDisplayTelTextBox = new System.Windows.Forms.TextBox();
            label20 = new System.Windows.Forms.Label();
            CalledEmailTextBox = new System.Windows.Forms.TextBox();
            label21 = new System.Windows.Forms.Label();
            CalledFirstNameTextBox = new System.Windows.Forms.TextBox();
            label22 = new System.Windows.Forms.Label();
            CalledLastNameTextBox = new System.Windows.Forms.TextBox();
            label23 = new System.Windows.Forms.Label();
            CalledGroupIdTextBox = new System.Windows.Forms.TextBox();
            label24 = new System.Windows.Forms.Label();
            CalledDdiTextBox = new System.Windows.Forms.TextBox();
            CalledCausedActivityCheckBox = new System.Windows.Forms.CheckBox();
            CalledIsExternalCheckBox = new System.Windows.Forms.CheckBox();
            label25 = new System.Windows.Forms.Label();
            SubjectTextBox = new System.Windows.Forms.TextBox();
            label26 = new System.Windows.Forms.Label();
            DescriptionTextBox = new System.Windows.Forms.TextBox();
            DoButton = new System.Windows.Forms.Button();
            label27 = new System.Windows.Forms.Label();
            RecordTextBox = new System.Windows.Forms.TextBox();
            CallerGroupBox.SuspendLayout();
            CalledGroupBox.SuspendLayout();
            SuspendLayout();
            // 
            // CallIdTextBox
            // 
            CallIdTextBox.Location = new System.Drawing.Point(99, 41);
            CallIdTextBox.Name = "CallIdTextBox";
            CallIdTextBox.Size = new System.Drawing.Size(162, 20);
            CallIdTextBox.TabIndex = 3;
            CallIdTextBox.TextChanged += ValueChanged;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(11, 44);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(37, 13);
            label1.TabIndex = 2;
            label1.Text = "call id:";
            // 
            // CausesActivityComboBox
            // 
            CausesActivityComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            CausesActivityComboBox.FormattingEnabled = true;
            CausesActivityComboBox.Items.AddRange(new object[] { "Unknown", "Caller", "Called" });
            CausesActivityComboBox.Location = new System.Drawing.Point(99, 67);
            CausesActivityComboBox.Name = "CausesActivityComboBox";
            CausesActivityComboBox.Size = new System.Drawing.Size(162, 21);
            CausesActivityComboBox.TabIndex = 5;
            CausesActivityComboBox.TextChanged += ValueChanged;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(11, 70);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(80, 13);
            label2.TabIndex = 4;
            label2.Text = "causes activity:";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(11, 97);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(50, 13);
            label3.TabIndex = 6;
            label3.Text = "direction:";
            // 
            // DirectionComboBox
            // 
            DirectionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            DirectionComboBox.FormattingEnabled = true;
            DirectionComboBox.Items.AddRange(new object[] { "None", "Internal", "Incoming", "Outgoing", "Meeting", "Unknown" });
            DirectionComboBox.Location = new System.Drawing.Point(99, 94);
            DirectionComboBox.Name = "DirectionComboBox";
            DirectionComboBox.Size = new System.Drawing.Size(162, 21);
            DirectionComboBox.TabIndex = 7;
            DirectionComboBox.TextChanged += ValueChanged;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(11, 222);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(57, 13);
            label4.TabIndex = 13;
            label4.Text = "extra data:";
            // 
            // ExtraDataTextBox
            // 
            ExtraDataTextBox.Location = new System.Drawing.Point(99, 219);
            ExtraDataTextBox.Multiline = true;
            ExtraDataTextBox.Name = "ExtraDataTextBox";
            ExtraDataTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            ExtraDataTextBox.Size = new System.Drawing.Size(162, 119);
            ExtraDataTextBox.TabIndex = 14;
            ExtraDataTextBox.WordWrap = false;
            ExtraDataTextBox.TextChanged += ValueChanged;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(11, 127);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(30, 13);
            label5.TabIndex = 8;
            label5.Text = "start:";
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new System.Drawing.Point(11, 150);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(48, 13);
            label6.TabIndex = 10;
            label6.Text = "duration:";
            // 
            // StartDateTimePicker
            // 
            StartDateTimePicker.CustomFormat = "yyyy-MMM-dd HH:mm:ss";
            StartDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            StartDateTimePicker.Location = new System.Drawing.Point(99, 121);
            StartDateTimePicker.Name = "StartDateTimePicker";
            StartDateTimePicker.Size = new System.Drawing.Size(162, 20);
            StartDateTimePicker.TabIndex = 9;
            StartDateTimePicker.Value = new System.DateTime(2023, 12, 20, 9, 52, 23, 0);
            StartDateTimePicker.ValueChanged += ValueChanged;
            // 
            // DurationTextBox
            // 
            DurationTextBox.Location = new System.Drawing.Point(99, 147);
            DurationTextBox.Name = "DurationTextBox";
            DurationTextBox.Size = new System.Drawing.Size(162, 20);
            DurationTextBox.TabIndex = 11;
            DurationTextBox.TextChanged += ValueChanged;
            // 
            // CallerGroupBox
            // 
            CallerGroupBox.Controls.Add(label15);
            CallerGroupBox.Controls.Add(CallerDeptTextBox);
            CallerGroupBox.Controls.Add(label14);
            CallerGroupBox.Controls.Add(CallerDialStringTextBox);
            CallerGroupBox.Controls.Add(label13);
            CallerGroupBox.Controls.Add(CallerDisplayNameTextBox);
            CallerGroupBox.Controls.Add(label12);
            CallerGroupBox.Controls.Add(CallerDisplayTelTextBox);
            CallerGroupBox.Controls.Add(label11);
            CallerGroupBox.Controls.Add(CallerEmailTextBox);
            CallerGroupBox.Controls.Add(label10);
            CallerGroupBox.Controls.Add(CallerFirstNameTextBox);
            CallerGroupBox.Controls.Add(label9);
            CallerGroupBox.Controls.Add(CallerLastNameTextBox);
            CallerGroupBox.Controls.Add(label8);
            CallerGroupBox.Controls.Add(CallerGroupIdTextBox);
            CallerGroupBox.Controls.Add(label7);
            CallerGroupBox.Controls.Add(CallerDdiTextBox);
            CallerGroupBox.Controls.Add(CallerCausedActivityCheckBox);
            CallerGroupBox.Controls.Add(CallerIsExternalCheckBox);
            CallerGroupBox.Location = new System.Drawing.Point(267, 38);
            CallerGroupBox.Name = "CallerGroupBox";
            CallerGroupBox.Size = new System.Drawing.Size(205, 303);
            CallerGroupBox.TabIndex = 15;
            CallerGroupBox.TabStop = false;
            CallerGroupBox.Text = "caller";
            // 
            // label15
            // 
            label15.AutoSize = true;
            label15.Location = new System.Drawing.Point(6, 178);
            label15.Name = "label15";
            label15.Size = new System.Drawing.Size(63, 13);
            label15.TabIndex = 12;
            label15.Text = "department:";
            // 
            // CallerDeptTextBox
            // 
            CallerDeptTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            CallerDeptTextBox.Location = new System.Drawing.Point(85, 175);
            CallerDeptTextBox.Name = "CallerDeptTextBox";
            CallerDeptTextBox.Size = new System.Drawing.Size(114, 20);
            CallerDeptTextBox.TabIndex = 13;
            CallerDeptTextBox.TextChanged += ValueChanged;
            // 
            // label14
            // 
            label14.AutoSize = true;
            label14.Location = new System.Drawing.Point(6, 22);
            label14.Name = "label14";
            label14.Size = new System.Drawing.Size(54, 13);
            label14.TabIndex = 0;
            label14.Text = "dial string:";
            // 
            // CallerDialStringTextBox
            // 
            CallerDialStringTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            CallerDialStringTextBox.Location = new System.Drawing.Point(85, 19);
            CallerDialStringTextBox.Name = "CallerDialStringTextBox";
            CallerDialStringTextBox.Size = new System.Drawing.Size(114, 20);
            CallerDialStringTextBox.TabIndex = 1;
            CallerDialStringTextBox.TextChanged += ValueChanged;
            // 
            // label13
            // 
            label13.AutoSize = true;
            label13.Location = new System.Drawing.Point(6, 152);
            label13.Name = "label13";
            label13.Size = new System.Drawing.Size(71, 13);
            label13.TabIndex = 10;
            label13.Text = "display name:";
            // 
            // CallerDisplayNameTextBox
            // 
            CallerDisplayNameTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            CallerDisplayNameTextBox.Location = new System.Drawing.Point(85, 149);
            CallerDisplayNameTextBox.Name = "CallerDisplayNameTextBox";
            CallerDisplayNameTextBox.Size = new System.Drawing.Size(114, 20);
            CallerDisplayNameTextBox.TabIndex = 11;
            CallerDisplayNameTextBox.TextChanged += ValueChanged;
            // 
            // label12
            // 
            label12.AutoSize = true;
            label12.Location = new System.Drawing.Point(6, 48);
            label12.Name = "label12";
            label12.Size = new System.Drawing.Size(56, 13);
            label12.TabIndex = 2;
            label12.Text = "display tel:";
            // 
            // CallerDisplayTelTextBox
            // 
            CallerDisplayTelTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            CallerDisplayTelTextBox.Location = new System.Drawing.Point(85, 45);
            CallerDisplayTelTextBox.Name = "CallerDisplayTelTextBox";
            CallerDisplayTelTextBox.Size = new System.Drawing.Size(114, 20);
            CallerDisplayTelTextBox.TabIndex = 3;
            CallerDisplayTelTextBox.TextChanged += ValueChanged;
            // 
            // label11
            // 
            label11.AutoSize = true;
            label11.Location = new System.Drawing.Point(6, 204);
            label11.Name = "label11";
            label11.Size = new System.Drawing.Size(34, 13);
            label11.TabIndex = 14;
            label11.Text = "email:";
            // 
            // CallerEmailTextBox
            // 
            CallerEmailTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            CallerEmailTextBox.Location = new System.Drawing.Point(85, 201);
            CallerEmailTextBox.Name = "CallerEmailTextBox";
            CallerEmailTextBox.Size = new System.Drawing.Size(114, 20);
            CallerEmailTextBox.TabIndex = 15;
            CallerEmailTextBox.TextChanged += ValueChanged;
            // 
            // label10
            // 
            label10.AutoSize = true;
            label10.Location = new System.Drawing.Point(6, 100);
            label10.Name = "label10";
            label10.Size = new System.Drawing.Size(55, 13);
            label10.TabIndex = 6;
            label10.Text = "first name:";
            // 
            // CallerFirstNameTextBox
            // 
            CallerFirstNameTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            CallerFirstNameTextBox.Location = new System.Drawing.Point(85, 97);
            CallerFirstNameTextBox.Name = "CallerFirstNameTextBox";
            CallerFirstNameTextBox.Size = new System.Drawing.Size(114, 20);
            CallerFirstNameTextBox.TabIndex = 7;
            CallerFirstNameTextBox.TextChanged += ValueChanged;
            // 
            // label9
            // 
            label9.AutoSize = true;
            label9.Location = new System.Drawing.Point(6, 126);
            label9.Name = "label9";
            label9.Size = new System.Drawing.Size(55, 13);
            label9.TabIndex = 8;
            label9.Text = "last name:";
            // 
            // CallerLastNameTextBox
            // 
            CallerLastNameTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            CallerLastNameTextBox.Location = new System.Drawing.Point(85, 123);
            CallerLastNameTextBox.Name = "CallerLastNameTextBox";
            CallerLastNameTextBox.Size = new System.Drawing.Size(114, 20);
            CallerLastNameTextBox.TabIndex = 9;
            CallerLastNameTextBox.TextChanged += ValueChanged;
            // 
            // label8
            // 
            label8.AutoSize = true;
            label8.Location = new System.Drawing.Point(6, 230);
            label8.Name = "label8";
            label8.Size = new System.Drawing.Size(48, 13);
            label8.TabIndex = 16;
            label8.Text = "group id:";
            // 
            // CallerGroupIdTextBox
            // 
            CallerGroupIdTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            CallerGroupIdTextBox.Location = new System.Drawing.Point(85, 227);
            CallerGroupIdTextBox.Name = "CallerGroupIdTextBox";
            CallerGroupIdTextBox.Size = new System.Drawing.Size(114, 20);
            CallerGroupIdTextBox.TabIndex = 17;
            CallerGroupIdTextBox.TextChanged += ValueChanged;
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new System.Drawing.Point(6, 74);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(24, 13);
            label7.TabIndex = 4;
            label7.Text = "ddi:";
            // 
            // CallerDdiTextBox
            // 
            CallerDdiTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            CallerDdiTextBox.Location = new System.Drawing.Point(85, 71);
            CallerDdiTextBox.Name = "CallerDdiTextBox";
            CallerDdiTextBox.Size = new System.Drawing.Size(114, 20);
            CallerDdiTextBox.TabIndex = 5;
            CallerDdiTextBox.TextChanged += ValueChanged;
            // 
            // CallerCausedActivityCheckBox
            // 
            CallerCausedActivityCheckBox.AutoSize = true;
            CallerCausedActivityCheckBox.Location = new System.Drawing.Point(85, 276);
            CallerCausedActivityCheckBox.Name = "CallerCausedActivityCheckBox";
            CallerCausedActivityCheckBox.Size = new System.Drawing.Size(97, 17);
            CallerCausedActivityCheckBox.TabIndex = 19;
            CallerCausedActivityCheckBox.Text = "caused activity";
            CallerCausedActivityCheckBox.UseVisualStyleBackColor = true;
            CallerCausedActivityCheckBox.CheckedChanged += ValueChanged;
            // 
            // CallerIsExternalCheckBox
            // 
            CallerIsExternalCheckBox.AutoSize = true;
            CallerIsExternalCheckBox.Location = new System.Drawing.Point(85, 253);
            CallerIsExternalCheckBox.Name = "CallerIsExternalCheckBox";
            CallerIsExternalCheckBox.Size = new System.Drawing.Size(73, 17);
            CallerIsExternalCheckBox.TabIndex = 18;
            CallerIsExternalCheckBox.Text = "is external";
            CallerIsExternalCheckBox.UseVisualStyleBackColor = true;
            CallerIsExternalCheckBox.CheckedChanged += ValueChanged;
            // 
            // CompletedCheckBox
            // 
            CompletedCheckBox.AutoSize = true;
            CompletedCheckBox.Location = new System.Drawing.Point(99, 173);
            CompletedCheckBox.Name = "CompletedCheckBox";
            CompletedCheckBox.Size = new System.Drawing.Size(75, 17);
            CompletedCheckBox.TabIndex = 12;
            CompletedCheckBox.Text = "completed";
            CompletedCheckBox.UseVisualStyleBackColor = true;
            CompletedCheckBox.CheckedChanged += ValueChanged;
            // 
            // AnsweredCheckBox
            // 
            AnsweredCheckBox.AutoSize = true;
            AnsweredCheckBox.Location = new System.Drawing.Point(99, 196);
            AnsweredCheckBox.Name = "AnsweredCheckBox";
            AnsweredCheckBox.Size = new System.Drawing.Size(75, 17);
            AnsweredCheckBox.TabIndex = 13;
            AnsweredCheckBox.Text = "answered";
            AnsweredCheckBox.ThreeState = true;
            AnsweredCheckBox.UseVisualStyleBackColor = true;
            AnsweredCheckBox.CheckedChanged += ValueChanged;
            // 
            // CalledGroupBox
            // 
            CalledGroupBox.Controls.Add(label16);
            CalledGroupBox.Controls.Add(CalledDeptTextBox);
            CalledGroupBox.Controls.Add(label17);
            CalledGroupBox.Controls.Add(CalledDialStringTextBox);
            CalledGroupBox.Controls.Add(label18);
            CalledGroupBox.Controls.Add(CalledDisplayNameTextBox);
            CalledGroupBox.Controls.Add(label19);
            CalledGroupBox.Controls.Add(CalledDisplayTelTextBox);
            CalledGroupBox.Controls.Add(label20);
            CalledGroupBox.Controls.Add(CalledEmailTextBox);
            CalledGroupBox.Controls.Add(label21);
            CalledGroupBox.Controls.Add(CalledFirstNameTextBox);
            CalledGroupBox.Controls.Add(label22);
            CalledGroupBox.Controls.Add(CalledLastNameTextBox);
            CalledGroupBox.Controls.Add(label23);
            CalledGroupBox.Controls.Add(CalledGroupIdTextBox);
            CalledGroupBox.Controls.Add(label24);
            CalledGroupBox.Controls.Add(CalledDdiTextBox);
            CalledGroupBox.Controls.Add(CalledCausedActivityCheckBox);
            CalledGroupBox.Controls.Add(CalledIsExternalCheckBox);
            CalledGroupBox.Location = new System.Drawing.Point(478, 38);
            CalledGroupBox.Name = "CalledGroupBox";
            CalledGroupBox.Size = new System.Drawing.Size(205, 303);
            CalledGroupBox.TabIndex = 16;
            CalledGroupBox.TabStop = false;
            CalledGroupBox.Text = "called";
            // 
            // label16
            // 
            label16.AutoSize = true;
            label16.Location = new System.Drawing.Point(6, 178);
            label16.Name = "label16";
            label16.Size = new System.Drawing.Size(63, 13);
            label16.TabIndex = 12;
            label16.Text = "department:";
            // 
            // CalledDeptTextBox
            // 
            CalledDeptTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            CalledDeptTextBox.Location = new System.Drawing.Point(85, 175);
            CalledDeptTextBox.Name = "CalledDeptTextBox";
            CalledDeptTextBox.Size = new System.Drawing.Size(114, 20);
            CalledDeptTextBox.TabIndex = 13;
            CalledDeptTextBox.TextChanged += ValueChanged;
            // 
            // label17
            // 
            label17.AutoSize = true;
            label17.Location = new System.Drawing.Point(6, 22);
            label17.Name = "label17";
            label17.Size = new System.Drawing.Size(54, 13);
            label17.TabIndex = 0;
            label17.Text = "dial string:";
            // 
            // CalledDialStringTextBox
            // 
            CalledDialStringTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            CalledDialStringTextBox.Location = new System.Drawing.Point(85, 19);
            CalledDialStringTextBox.Name = "CalledDialStringTextBox";
            CalledDialStringTextBox.Size = new System.Drawing.Size(114, 20);
            CalledDialStringTextBox.TabIndex = 1;
            CalledDialStringTextBox.TextChanged += ValueChanged;
            // 
            // label18
            // 
            label18.AutoSize = true;
            label18.Location = new System.Drawing.Point(6, 152);
            label18.Name = "label18";
            label18.Size = new System.Drawing.Size(71, 13);
            label18.TabIndex = 10;
            label18.Text = "display name:";
            // 
            // CalledDisplayNameTextBox
            // 
            CalledDisplayNameTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            CalledDisplayNameTextBox.Location = new System.Drawing.Point(85, 149);
            CalledDisplayNameTextBox.Name = "CalledDisplayNameTextBox";
            CalledDisplayNameTextBox.Size = new System.Drawing.Size(114, 20);
            CalledDisplayNameTextBox.TabIndex = 11;
            CalledDisplayNameTextBox.TextChanged += ValueChanged;
            // 
            // label19
            // 
            label19.AutoSize = true;
            label19.Location = new System.Drawing.Point(6, 48);
            label19.Name = "label19";
            label19.Size = new System.Drawing.Size(56, 13);
            label19.TabIndex = 2;
            label19.Text = "display tel:";
            // 
            // CalledDisplayTelTextBox
            // 
            CalledDisplayTelTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            CalledDisplayTelTextBox.Location = new System.Drawing.Point(85, 45);
            CalledDisplayTelTextBox.Name = "CalledDisplayTelTextBox";
            CalledDisplayTelTextBox.Size = new System.Drawing.Size(114, 20);
            CalledDisplayTelTextBox.TabIndex = 3;
            CalledDisplayTelTextBox.TextChanged += ValueChanged;
            // 
            // label20
            // 
            label20.AutoSize = true;
            label20.Location = new System.Drawing.Point(6, 204);
            label20.Name = "label20";
            label20.Size = new System.Drawing.Size(34, 13);
            label20.TabIndex = 14;
            label20.Text = "email:";
            // 
            // CalledEmailTextBox
            // 
            CalledEmailTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            CalledEmailTextBox.Location = new System.Drawing.Point(85, 201);
            CalledEmailTextBox.Name = "CalledEmailTextBox";
            CalledEmailTextBox.Size = new System.Drawing.Size(114, 20);
            CalledEmailTextBox.TabIndex = 15;
            CalledEmailTextBox.TextChanged += ValueChanged;
            // 
            // label21
            // 
            label21.AutoSize = true;
            label21.Location = new System.Drawing.Point(6, 100);
            label21.Name = "label21";
            label21.Size = new System.Drawing.Size(55, 13);
            label21.TabIndex = 6;
            label21.Text = "first name:";
            // 
            // CalledFirstNameTextBox
            // 
            CalledFirstNameTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            CalledFirstNameTextBox.Location = new System.Drawing.Point(85, 97);
            CalledFirstNameTextBox.Name = "CalledFirstNameTextBox";
            CalledFirstNameTextBox.Size = new System.Drawing.Size(114, 20);
            CalledFirstNameTextBox.TabIndex = 7;
            CalledFirstNameTextBox.TextChanged += ValueChanged;
            // 
            // label22
            // 
            label22.AutoSize = true;
            label22.Location = new System.Drawing.Point(6, 126);
            label22.Name = "label22";
            label22.Size = new System.Drawing.Size(55, 13);
            label22.TabIndex = 8;
            label22.Text = "last name:";
            // 
            // CalledLastNameTextBox
            // 
            CalledLastNameTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            CalledLastNameTextBox.Location = new System.Drawing.Point(85, 123);
            CalledLastNameTextBox.Name = "CalledLastNameTextBox";
            CalledLastNameTextBox.Size = new System.Drawing.Size(114, 20);
            CalledLastNameTextBox.TabIndex = 9;
            CalledLastNameTextBox.TextChanged += ValueChanged;
            // 
            // label23
            // 
            label23.AutoSize = true;
            label23.Location = new System.Drawing.Point(6, 230);
            label23.Name = "label23";
            label23.Size = new System.Drawing.Size(48, 13);
            label23.TabIndex = 16;
            label23.Text = "group id:";
            // 
            // CalledGroupIdTextBox
            // 
            CalledGroupIdTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            CalledGroupIdTextBox.Location = new System.Drawing.Point(85, 227);
            CalledGroupIdTextBox.Name = "CalledGroupIdTextBox";
            CalledGroupIdTextBox.Size = new System.Drawing.Size(114, 20);
            CalledGroupIdTextBox.TabIndex = 17;
            CalledGroupIdTextBox.TextChanged += ValueChanged;
            // 
            // label24
            // 
            label24.AutoSize = true;
            label24.Location = new System.Drawing.Point(6, 74);
            label24.Name = "label24";
            label24.Size = new System.Drawing.Size(24, 13);
            label24.TabIndex = 4;
            label24.Text = "ddi:";
            // 
            // CalledDdiTextBox
            // 
            CalledDdiTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            CalledDdiTextBox.Location = new System.Drawing.Point(85, 71);
            CalledDdiTextBox.Name = "CalledDdiTextBox";
            CalledDdiTextBox.Size = new System.Drawing.Size(114, 20);
            CalledDdiTextBox.TabIndex = 5;
            CalledDdiTextBox.TextChanged += ValueChanged;
            // 
            // CalledCausedActivityCheckBox
            // 
            CalledCausedActivityCheckBox.AutoSize = true;
            CalledCausedActivityCheckBox.Location = new System.Drawing.Point(85, 276);
            CalledCausedActivityCheckBox.Name = "CalledCausedActivityCheckBox";
            CalledCausedActivityCheckBox.Size = new System.Drawing.Size(97, 17);
            CalledCausedActivityCheckBox.TabIndex = 19;
            CalledCausedActivityCheckBox.Text = "caused activity";
            CalledCausedActivityCheckBox.UseVisualStyleBackColor = true;
            CalledCausedActivityCheckBox.CheckedChanged += ValueChanged;
            // 
            // CalledIsExternalCheckBox
            // 
            CalledIsExternalCheckBox.AutoSize = true;
            CalledIsExternalCheckBox.Location = new System.Drawing.Point(85, 253);
            CalledIsExternalCheckBox.Name = "CalledIsExternalCheckBox";
            CalledIsExternalCheckBox.Size = new System.Drawing.Size(73, 17);
            CalledIsExternalCheckBox.TabIndex = 18;
            CalledIsExternalCheckBox.Text = "is external";
            CalledIsExternalCheckBox.UseVisualStyleBackColor = true;
            CalledIsExternalCheckBox.CheckedChanged += ValueChanged;
            // 
            // label25
            // 
            label25.AutoSize = true;
            label25.Location = new System.Drawing.Point(12, 15);
            label25.Name = "label25";
            label25.Size = new System.Drawing.Size(44, 13);
            label25.TabIndex = 0;
            label25.Text = "subject:";
            // 
            // SubjectTextBox
            // 
            SubjectTextBox.Location = new System.Drawing.Point(99, 12);
            SubjectTextBox.Name = "SubjectTextBox";
            SubjectTextBox.ReadOnly = true;
            SubjectTextBox.Size = new System.Drawing.Size(584, 20);
            SubjectTextBox.TabIndex = 1;
            // 
            // label26
            // 
            label26.AutoSize = true;
            label26.Location = new System.Drawing.Point(11, 347);
            label26.Name = "label26";
            label26.Size = new System.Drawing.Size(61, 13);
            label26.TabIndex = 17;
            label26.Text = "description:";
            // 
            // DescriptionTextBox
            // 
            DescriptionTextBox.Location = new System.Drawing.Point(99, 347);
            DescriptionTextBox.Multiline = true;
            DescriptionTextBox.Name = "DescriptionTextBox";
            DescriptionTextBox.ReadOnly = true;
            DescriptionTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            DescriptionTextBox.Size = new System.Drawing.Size(584, 119);
            DescriptionTextBox.TabIndex = 18;
            DescriptionTextBox.WordWrap = false;
            // 
            // DoButton
            // 
            DoButton.Location = new System.Drawing.Point(563, 472);
            DoButton.Name = "DoButton";
            DoButton.Size = new System.Drawing.Size(120, 27);
            DoButton.TabIndex = 21;
            DoButton.Text = "do activity action";
            DoButton.UseVisualStyleBackColor = true;
            DoButton.Click += DoButton_Click;
            // 
            // label27
            // 
            label27.AutoSize = true;
            label27.Location = new System.Drawing.Point(12, 479);
            label27.Name = "label27";
            label27.Size = new System.Drawing.Size(40, 13);
            label27.TabIndex = 19;
            label27.Text = "record:";
            // 
            // RecordTextBox
            // 
            RecordTextBox.Location = new System.Drawing.Point(99, 476);
            RecordTextBox.Name = "RecordTextBox";
            RecordTextBox.ReadOnly = true;
            RecordTextBox.Size = new System.Drawing.Size(458, 20);
            RecordTextBox.TabIndex = 20;
            // 
            // CallActivityForm
            // 
            AcceptButton = DoButton;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(695, 511);
            Controls.Add(RecordTextBox);
            Controls.Add(label27);
            Controls.Add(DoButton);
            Controls.Add(label26);
            Controls.Add(DescriptionTextBox);
            Controls.Add(label25);
            Controls.Add(SubjectTextBox);
            Controls.Add(CalledGroupBox);
            Controls.Add(CompletedCheckBox);
            Controls.Add(AnsweredCheckBox);
            Controls.Add(CallerGroupBox);
            Controls.Add(DurationTextBox);
            Controls.Add(StartDateTimePicker);
            Controls.Add(label6);
            Controls.Add(label5);
            Controls.Add(label4);
            Controls.Add(ExtraDataTextBox);
            Controls.Add(label3);
            Controls.Add(DirectionComboBox);
            Controls.Add(label2);
            Controls.Add(CausesActivityComboBox);
            Controls.Add(label1);
            Controls.Add(CallIdTextBox);
            Name = "CallActivityForm";
            Text = "CallActivityForm";
            CallerGroupBox.ResumeLayout(false);
            CallerGroupBox.PerformLayout();
            CalledGroupBox.ResumeLayout(false);
            CalledGroupBox.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        private System.Windows.Forms.TextBox CallIdTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox CausesActivityComboBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox DirectionComboBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox ExtraDataTextBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.DateTimePicker StartDateTimePicker;
        private System.Windows.Forms.TextBox DurationTextBox;
        private System.Windows.Forms.GroupBox CallerGroupBox;
        private System.Windows.Forms.CheckBox CompletedCheckBox;
        private System.Windows.Forms.CheckBox AnsweredCheckBox;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.TextBox CallerDeptTextBox;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.TextBox CallerDialStringTextBox;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox CallerDisplayNameTextBox;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox CallerDisplayTelTextBox;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox CallerEmailTextBox;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox CallerFirstNameTextBox;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox CallerLastNameTextBox;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox CallerGroupIdTextBox;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox CallerDdiTextBox;
        private System.Windows.Forms.CheckBox CallerCausedActivityCheckBox;
        private System.Windows.Forms.CheckBox CallerIsExternalCheckBox;
        private System.Windows.Forms.GroupBox CalledGroupBox;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TextBox CalledDeptTextBox;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.TextBox CalledDialStringTextBox;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.TextBox CalledDisplayNameTextBox;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.TextBox CalledDisplayTelTextBox;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.TextBox CalledEmailTextBox;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.TextBox CalledFirstNameTextBox;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.TextBox CalledLastNameTextBox;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.TextBox CalledGroupIdTextBox;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.TextBox CalledDdiTextBox;
        private System.Windows.Forms.CheckBox CalledCausedActivityCheckBox;
        private System.Windows.Forms.CheckBox CalledIsExternalCheckBox;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.TextBox SubjectTextBox;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.TextBox DescriptionTextBox;
        private System.Windows.Forms.Button DoButton;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.TextBox RecordTextBox;
    }
}
