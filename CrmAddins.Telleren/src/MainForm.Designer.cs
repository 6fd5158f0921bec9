using System.Windows.Forms;

namespace CrmAddins.Telleren
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Builds the layout; each control starts disabled until an add-in is loaded.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            lblWait = new System.Windows.Forms.Label();
            label17 = new System.Windows.Forms.Label();
            label16 = new System.Windows.Forms.Label();
            label15 = new System.Windows.Forms.Label();
            label13 = new System.Windows.Forms.Label();
            label12 = new System.Windows.Forms.Label();
            label11 = new System.Windows.Forms.Label();
            label10 = new System.Windows.Forms.Label();
            buttonUnload = new System.Windows.Forms.Button();
            CreateAddinButton = new System.Windows.Forms.Button();
            buttonConfigNew = new System.Windows.Forms.Button();
            buttonBrowse = new System.Windows.Forms.Button();
            textBoxAssembly = new System.Windows.Forms.TextBox();
            buttonLoad = new System.Windows.Forms.Button();
            SelectedAddinClassComboBox = new System.Windows.Forms.ComboBox();
            pictureBoxPicture = new System.Windows.Forms.PictureBox();
            openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            timer1 = new System.Windows.Forms.Timer(components);
            panel1 = new System.Windows.Forms.Panel();
            EditConfigButton = new System.Windows.Forms.Button();
            IconPictureBox = new System.Windows.Forms.PictureBox();
            RelatedFeatureCheckBox = new System.Windows.Forms.CheckBox();
            EventsAddinCheckBox = new System.Windows.Forms.CheckBox();
            PopFeatureCheckBox = new System.Windows.Forms.CheckBox();
            ModifyFeatureCheckBox = new System.Windows.Forms.CheckBox();
            ActivityFeatureCheckBox = new System.Windows.Forms.CheckBox();
            LiveFeatureCheckBox = new System.Windows.Forms.CheckBox();
            CursorFeatureCheckBox = new System.Windows.Forms.CheckBox();
            TestButton = new System.Windows.Forms.Button();
            DeleteInstanceConfigButton = new System.Windows.Forms.Button();
            label23 = new System.Windows.Forms.Label();
            MyTelComboBox = new System.Windows.Forms.ComboBox();
            tabControl1 = new System.Windows.Forms.TabControl();
            tabPageSearch = new System.Windows.Forms.TabPage();
            StressButton = new System.Windows.Forms.Button();
            label21 = new System.Windows.Forms.Label();
            textBoxFindWhat = new System.Windows.Forms.TextBox();
            label20 = new System.Windows.Forms.Label();
            textBoxFindWhere = new System.Windows.Forms.TextBox();
            checkBoxPictures = new System.Windows.Forms.CheckBox();
            textBoxOffset = new System.Windows.Forms.TextBox();
            label2 = new System.Windows.Forms.Label();
            newSearchCheckBox = new System.Windows.Forms.CheckBox();
            label8 = new System.Windows.Forms.Label();
            textBoxContactId = new System.Windows.Forms.TextBox();
            label1 = new System.Windows.Forms.Label();
            textBoxFindEmail = new System.Windows.Forms.TextBox();
            label6 = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            label3 = new System.Windows.Forms.Label();
            textBoxFindWho = new System.Windows.Forms.TextBox();
            textBoxFindLimit = new System.Windows.Forms.TextBox();
            textBoxFindTel = new System.Windows.Forms.TextBox();
            buttonSearch = new System.Windows.Forms.Button();
            tabPageCursor = new System.Windows.Forms.TabPage();
            labelCursorBreakdown = new System.Windows.Forms.Label();
            labelCursorProgress = new System.Windows.Forms.Label();
            numericUpDownCursorMaxPageSize = new System.Windows.Forms.NumericUpDown();
            CacheFromBeginningCheckBox = new System.Windows.Forms.CheckBox();
            label5 = new System.Windows.Forms.Label();
            buttonClearCache = new System.Windows.Forms.Button();
            buttonCacheCancel = new System.Windows.Forms.Button();
            buttonCache = new System.Windows.Forms.Button();
            tabPageModify = new System.Windows.Forms.TabPage();
            comboBoxNewContactType = new System.Windows.Forms.ComboBox();
            label19 = new System.Windows.Forms.Label();
            ButtonNewContact = new System.Windows.Forms.Button();
            tabPageRecord = new System.Windows.Forms.TabPage();
            RelatedGroupBox = new System.Windows.Forms.GroupBox();
            GetRelatedDataButton = new System.Windows.Forms.Button();
            label32 = new System.Windows.Forms.Label();
            label33 = new System.Windows.Forms.Label();
            GetRelatedDataTypesCheckedListBox = new System.Windows.Forms.CheckedListBox();
            OffsetNud = new System.Windows.Forms.NumericUpDown();
            CountNud = new System.Windows.Forms.NumericUpDown();
            label9 = new System.Windows.Forms.Label();
            ModifyGroupBox = new System.Windows.Forms.GroupBox();
            buttonDelete = new System.Windows.Forms.Button();
            buttonUpdate = new System.Windows.Forms.Button();
            ActionsGroupBox = new System.Windows.Forms.GroupBox();
            SelectedActionLabel = new IXRIRIX.Common.Windows.Controls.RoundedLabel();
            buttonDoAction = new System.Windows.Forms.Button();
            buttonGetActions = new System.Windows.Forms.Button();
            SelectedRecordLabel = new IXRIRIX.Common.Windows.Controls.RoundedLabel();
            tabPageRelated = new System.Windows.Forms.TabPage();
            DateTimePickerRelFrom = new System.Windows.Forms.DateTimePicker();
            DateTimePickerRelTo = new System.Windows.Forms.DateTimePicker();
            label29 = new System.Windows.Forms.Label();
            label14 = new System.Windows.Forms.Label();
            SearchRelatedDataButton = new System.Windows.Forms.Button();
            label31 = new System.Windows.Forms.Label();
            textBoxRelatedEmail = new System.Windows.Forms.TextBox();
            SearchRelatedDataTypesCheckedListBox = new System.Windows.Forms.CheckedListBox();
            numericUpDownRelatedDataOffset = new System.Windows.Forms.NumericUpDown();
            label28 = new System.Windows.Forms.Label();
            numericUpDownRelatedDataCount = new System.Windows.Forms.NumericUpDown();
            label27 = new System.Windows.Forms.Label();
            label24 = new System.Windows.Forms.Label();
            tabPageHttp = new System.Windows.Forms.TabPage();
            SecurityProtocolCheckedListBox = new System.Windows.Forms.CheckedListBox();
            ValidateCertsCheckBox = new System.Windows.Forms.CheckBox();
            label25 = new System.Windows.Forms.Label();
            UpdateSecurityProtocolButton = new System.Windows.Forms.Button();
            buttonHttpStop = new System.Windows.Forms.Button();
            buttonHttpListen = new System.Windows.Forms.Button();
            textBoxHttpPrefix = new System.Windows.Forms.TextBox();
            label7 = new System.Windows.Forms.Label();
            tabPageTelephony = new System.Windows.Forms.TabPage();
            label22 = new System.Windows.Forms.Label();
            MyExtnTextBox = new System.Windows.Forms.TextBox();
            buttonShowCallControls = new System.Windows.Forms.Button();
            buttonLoadDemoDevice = new System.Windows.Forms.Button();
            SelectedInstanceComboBox = new System.Windows.Forms.ComboBox();
            comboBoxAddin = new IXRIRIX.Common.Windows.Controls.ComboBoxEx();
            splitContainer1 = new System.Windows.Forms.SplitContainer();
            LogTreeView = new IXRIRIX.Common.Windows.Controls.ObjectTreeView();
            toolStrip1 = new System.Windows.Forms.ToolStrip();
            AutoScrollToolStripButton = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            SearchToolStripTextBox = new System.Windows.Forms.ToolStripTextBox();
            callControl1 = new DeviceTestCommon.Controls.CallControl();
            logDataGridView = new System.Windows.Forms.DataGridView();
            LogOptionsContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(components);
            TraceMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            DebugMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            InfoMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            WarningMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ErrorMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            HttpInMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            HttpOutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)pictureBoxPicture).BeginInit();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)IconPictureBox).BeginInit();
            tabControl1.SuspendLayout();
            tabPageSearch.SuspendLayout();
            tabPageCursor.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)numericUpDownCursorMaxPageSize).BeginInit();
            tabPageModify.SuspendLayout();
            tabPageRecord.SuspendLayout();
            RelatedGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)OffsetNud).BeginInit();
            ((System.ComponentModel.ISupportInitialize)CountNud).BeginInit();
            ModifyGroupBox.SuspendLayout();
            ActionsGroupBox.SuspendLayout();
            tabPageRelated.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)numericUpDownRelatedDataOffset).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownRelatedDataCount).BeginInit();
            tabPageHttp.SuspendLayout();
            tabPageTelephony.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)logDataGridView).BeginInit();
            LogOptionsContextMenuStrip.SuspendLayout();
            SuspendLayout();
            //
            // lblWait
            //
            lblWait.BackColor = System.Drawing.Color.White;
            lblWait.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,0);
            lblWait.Location = new System.Drawing.Point(35, 25);
            lblWait.Name = "lblWait";
            lblWait.Size = new System.Drawing.Size(250, 23);
            lblWait.TabIndex = 2;
            lblWait.Text = "Please wait...";
            lblWait.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            lblWait.UseWaitCursor = true;
            //
            // label17
            //
            label17.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            label17.AutoSize = true;
            label17.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,0);
            label17.ForeColor = System.Drawing.SystemColors.ControlText;
            label17.Location = new System.Drawing.Point(3, 722);
            label17.Name = "label17";
            label17.Size = new System.Drawing.Size(178, 21);
            label17.TabIndex = 53;
            label17.Text = "6. unload when finished:";
            //
            // label16
            //
            label16.AutoSize = true;
            label16.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,0);
            label16.ForeColor = System.Drawing.SystemColors.ControlText;
            label16.Location = new System.Drawing.Point(3, 318);
            label16.Name = "label16";
            label16.Size = new System.Drawing.Size(114, 21);
            label16.TabIndex = 19;
            label16.Text = "5. test features:";
            //
            // label15
            //
            label15.AutoSize = true;
            label15.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,0);
            label15.ForeColor = System.Drawing.SystemColors.ControlText;
            label15.Location = new System.Drawing.Point(3, 291);
            label15.Name = "label15";
            label15.Size = new System.Drawing.Size(72, 21);
            label15.TabIndex = 17;
            label15.Text = "4. load it:";
            //
            // label13
            //
            label13.AutoSize = true;
            label13.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,0);
            label13.ForeColor = System.Drawing.SystemColors.ControlText;
            label13.Location = new System.Drawing.Point(3, 262);
            label13.Name = "label13";
            label13.Size = new System.Drawing.Size(108, 21);
            label13.TabIndex = 11;
            label13.Text = "3. configure it:";
            //
            // label12
            //
            label12.AutoSize = true;
            label12.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,0);
            label12.ForeColor = System.Drawing.SystemColors.ControlText;
            label12.Location = new System.Drawing.Point(3, 152);
            label12.Name = "label12";
            label12.Size = new System.Drawing.Size(184, 21);
            label12.TabIndex = 9;
            label12.Text = "2. create an instance of it:";
            //
            // label11
            //
            label11.AutoSize = true;
            label11.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,0);
            label11.ForeColor = System.Drawing.SystemColors.ControlText;
            label11.Location = new System.Drawing.Point(16, 73);
            label11.Name = "label11";
            label11.Size = new System.Drawing.Size(92, 21);
            label11.TabIndex = 3;
            label11.Text = "...or browse:";
            //
            // label10
            //
            label10.AutoSize = true;
            label10.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,0);
            label10.ForeColor = System.Drawing.SystemColors.ControlText;
            label10.Location = new System.Drawing.Point(3, 0);
            label10.Name = "label10";
            label10.Size = new System.Drawing.Size(157, 21);
            label10.TabIndex = 0;
            label10.Text = "1. select addin to use:";
            //
            // buttonUnload
            //
            buttonUnload.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            buttonUnload.Enabled = false;
            buttonUnload.Location = new System.Drawing.Point(210, 722);
            buttonUnload.Name = "buttonUnload";
            buttonUnload.Size = new System.Drawing.Size(75, 23);
            buttonUnload.TabIndex = 53;
            buttonUnload.Text = "unload";
            buttonUnload.UseVisualStyleBackColor = true;
            buttonUnload.Click += new System.EventHandler(ButtonUnload_Click);
            //
            // CreateAddinButton
            //
            CreateAddinButton.Enabled = false;
            CreateAddinButton.Location = new System.Drawing.Point(210, 205);
            CreateAddinButton.Name = "CreateAddinButton";
            CreateAddinButton.Size = new System.Drawing.Size(75, 23);
            CreateAddinButton.TabIndex = 10;
            CreateAddinButton.Text = "create";
            CreateAddinButton.UseVisualStyleBackColor = true;
            CreateAddinButton.Click += new System.EventHandler(CreateAddinButton_Click);
            //
            // buttonConfigNew
            //
            buttonConfigNew.Enabled = false;
            buttonConfigNew.Location = new System.Drawing.Point(210, 263);
            buttonConfigNew.Name = "buttonConfigNew";
            buttonConfigNew.Size = new System.Drawing.Size(75, 23);
            buttonConfigNew.TabIndex = 14;
            buttonConfigNew.Text = "configure...";
            buttonConfigNew.UseVisualStyleBackColor = true;
            buttonConfigNew.Click += new System.EventHandler(ButtonConfigNew_Click);
            //
            // buttonBrowse
            //
            buttonBrowse.Location = new System.Drawing.Point(210, 95);
            buttonBrowse.Name = "buttonBrowse";
            buttonBrowse.Size = new System.Drawing.Size(75, 23);
            buttonBrowse.TabIndex = 5;
            buttonBrowse.Text = "browse...";
            buttonBrowse.UseVisualStyleBackColor = true;
            buttonBrowse.Click += new System.EventHandler(ButtonBrowse_Click);
            //
            // textBoxAssembly
            //
            textBoxAssembly.Location = new System.Drawing.Point(35, 97);
            textBoxAssembly.Name = "textBoxAssembly";
            textBoxAssembly.Size = new System.Drawing.Size(169, 20);
            textBoxAssembly.TabIndex = 4;
            textBoxAssembly.TextChanged += new System.EventHandler(TextBoxAssembly_TextChanged);
            //
            // buttonLoad
            //
            buttonLoad.Enabled = false;
            buttonLoad.Location = new System.Drawing.Point(210, 292);
            buttonLoad.Name = "buttonLoad";
            buttonLoad.Size = new System.Drawing.Size(75, 23);
            buttonLoad.TabIndex = 18;
            buttonLoad.Text = "load";
            buttonLoad.UseVisualStyleBackColor = true;
            buttonLoad.Click += new System.EventHandler(ButtonLoad_Click);
            //
            // SelectedAddinClassComboBox
            //
            SelectedAddinClassComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            SelectedAddinClassComboBox.FormattingEnabled = true;
            SelectedAddinClassComboBox.Location = new System.Drawing.Point(35, 123);
            SelectedAddinClassComboBox.Name = "SelectedAddinClassComboBox";
            SelectedAddinClassComboBox.Size = new System.Drawing.Size(250, 21);
            SelectedAddinClassComboBox.TabIndex = 6;
            SelectedAddinClassComboBox.SelectedIndexChanged += new System.EventHandler(SelectedAddinClassComboBox_SelectedIndexChanged);
            //
            // pictureBoxPicture
            //
            pictureBoxPicture.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            pictureBoxPicture.Location = new System.Drawing.Point(322, 794);
            pictureBoxPicture.Name = "pictureBoxPicture";
            pictureBoxPicture.Size = new System.Drawing.Size(143, 111);
            pictureBoxPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBoxPicture.TabIndex = 40;
            pictureBoxPicture.TabStop = false;
            //
            // openFileDialog1
            //
            openFileDialog1.Filter = "CRM addins|CrmAddin.*.dll|All files|*.*";
            //
            // timer1
            //
            timer1.Interval = 50;
            //
            // panel1
            //
            panel1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            panel1.AutoScroll = true;
            panel1.Controls.Add(EditConfigButton);
            panel1.Controls.Add(IconPictureBox);
            panel1.Controls.Add(RelatedFeatureCheckBox);
            panel1.Controls.Add(EventsAddinCheckBox);
            panel1.Controls.Add(PopFeatureCheckBox);
            panel1.Controls.Add(ModifyFeatureCheckBox);
            panel1.Controls.Add(ActivityFeatureCheckBox);
            panel1.Controls.Add(LiveFeatureCheckBox);
            panel1.Controls.Add(CursorFeatureCheckBox);
            panel1.Controls.Add(TestButton);
            panel1.Controls.Add(DeleteInstanceConfigButton);
            panel1.Controls.Add(label23);
            panel1.Controls.Add(MyTelComboBox);
            panel1.Controls.Add(tabControl1);
            panel1.Controls.Add(SelectedInstanceComboBox);
            panel1.Controls.Add(lblWait);
            panel1.Controls.Add(label17);
            panel1.Controls.Add(label16);
            panel1.Controls.Add(label15);
            panel1.Controls.Add(label13);
            panel1.Controls.Add(label12);
            panel1.Controls.Add(label11);
            panel1.Controls.Add(label10);
            panel1.Controls.Add(buttonUnload);
            panel1.Controls.Add(CreateAddinButton);
            panel1.Controls.Add(buttonConfigNew);
            panel1.Controls.Add(buttonBrowse);
            panel1.Controls.Add(textBoxAssembly);
            panel1.Controls.Add(buttonLoad);
            panel1.Controls.Add(SelectedAddinClassComboBox);
            panel1.Controls.Add(comboBoxAddin);
            panel1.Location = new System.Drawing.Point(9, 11);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(307, 755);
            panel1.TabIndex = 32;
            //
            // EditConfigButton
            //
            EditConfigButton.Enabled = false;
            EditConfigButton.Location = new System.Drawing.Point(129, 263);
            EditConfigButton.Name = "EditConfigButton";
            EditConfigButton.Size = new System.Drawing.Size(75, 23);
            EditConfigButton.TabIndex = 67;
            EditConfigButton.Text = "edit...";
            EditConfigButton.UseVisualStyleBackColor = true;
            EditConfigButton.Click += new System.EventHandler(EditConfigButton_Click);
            //
            // IconPictureBox
            //
            IconPictureBox.Location = new System.Drawing.Point(35, 52);
            IconPictureBox.Name = "IconPictureBox";
            IconPictureBox.Size = new System.Drawing.Size(23, 22);
            IconPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            IconPictureBox.TabIndex = 66;
            IconPictureBox.TabStop = false;
            //
            // RelatedFeatureCheckBox
            //
            RelatedFeatureCheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            RelatedFeatureCheckBox.AutoCheck = false;
            RelatedFeatureCheckBox.AutoEllipsis = true;
            RelatedFeatureCheckBox.Location = new System.Drawing.Point(261, 52);
            RelatedFeatureCheckBox.Name = "RelatedFeatureCheckBox";
            RelatedFeatureCheckBox.Size = new System.Drawing.Size(24, 24);
            RelatedFeatureCheckBox.TabIndex = 65;
            RelatedFeatureCheckBox.Text = "Related data feature";
            RelatedFeatureCheckBox.UseVisualStyleBackColor = true;
            //
            // EventsAddinCheckBox
            //
            EventsAddinCheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            EventsAddinCheckBox.AutoCheck = false;
            EventsAddinCheckBox.AutoEllipsis = true;
            EventsAddinCheckBox.Location = new System.Drawing.Point(231, 52);
            EventsAddinCheckBox.Name = "EventsAddinCheckBox";
            EventsAddinCheckBox.Size = new System.Drawing.Size(24, 24);
            EventsAddinCheckBox.TabIndex = 64;
            EventsAddinCheckBox.Text = "Events-based addin";
            EventsAddinCheckBox.UseVisualStyleBackColor = true;
            //
            // PopFeatureCheckBox
            //
            PopFeatureCheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            PopFeatureCheckBox.AutoCheck = false;
            PopFeatureCheckBox.AutoEllipsis = true;
            PopFeatureCheckBox.Location = new System.Drawing.Point(200, 52);
            PopFeatureCheckBox.Name = "PopFeatureCheckBox";
            PopFeatureCheckBox.Size = new System.Drawing.Size(24, 24);
            PopFeatureCheckBox.TabIndex = 63;
            PopFeatureCheckBox.Text = "Pop (actions) feature";
            PopFeatureCheckBox.UseVisualStyleBackColor = true;
            //
            // ModifyFeatureCheckBox
            //
            ModifyFeatureCheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            ModifyFeatureCheckBox.AutoCheck = false;
            ModifyFeatureCheckBox.AutoEllipsis = true;
            ModifyFeatureCheckBox.Location = new System.Drawing.Point(170, 52);
            ModifyFeatureCheckBox.Name = "ModifyFeatureCheckBox";
            ModifyFeatureCheckBox.Size = new System.Drawing.Size(24, 24);
            ModifyFeatureCheckBox.TabIndex = 62;
            ModifyFeatureCheckBox.Text = "Modify feature";
            ModifyFeatureCheckBox.UseVisualStyleBackColor = true;
            //
            // ActivityFeatureCheckBox
            //
            ActivityFeatureCheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            ActivityFeatureCheckBox.AutoCheck = false;
            ActivityFeatureCheckBox.AutoEllipsis = true;
            ActivityFeatureCheckBox.Location = new System.Drawing.Point(140, 52);
            ActivityFeatureCheckBox.Name = "ActivityFeatureCheckBox";
            ActivityFeatureCheckBox.Size = new System.Drawing.Size(24, 24);
            ActivityFeatureCheckBox.TabIndex = 61;
            ActivityFeatureCheckBox.Text = "Activity actions feature";
            ActivityFeatureCheckBox.UseVisualStyleBackColor = true;
            //
            // LiveFeatureCheckBox
            //
            LiveFeatureCheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            LiveFeatureCheckBox.AutoCheck = false;
            LiveFeatureCheckBox.AutoEllipsis = true;
            LiveFeatureCheckBox.Location = new System.Drawing.Point(110, 52);
            LiveFeatureCheckBox.Name = "LiveFeatureCheckBox";
            LiveFeatureCheckBox.Size = new System.Drawing.Size(24, 24);
            LiveFeatureCheckBox.TabIndex = 60;
            LiveFeatureCheckBox.Text = "Live search feature";
            LiveFeatureCheckBox.UseVisualStyleBackColor = true;
            //
            // CursorFeatureCheckBox
            //
            CursorFeatureCheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            CursorFeatureCheckBox.AutoCheck = false;
            CursorFeatureCheckBox.AutoEllipsis = true;
            CursorFeatureCheckBox.Location = new System.Drawing.Point(80, 52);
            CursorFeatureCheckBox.Name = "CursorFeatureCheckBox";
            CursorFeatureCheckBox.Size = new System.Drawing.Size(24, 24);
            CursorFeatureCheckBox.TabIndex = 59;
            CursorFeatureCheckBox.Text = "Cursor feature";
            CursorFeatureCheckBox.UseVisualStyleBackColor = true;
            //
            // TestButton
            //
            TestButton.Enabled = false;
            TestButton.Location = new System.Drawing.Point(210, 321);
            TestButton.Name = "TestButton";
            TestButton.Size = new System.Drawing.Size(75, 23);
            TestButton.TabIndex = 58;
            TestButton.Text = "test";
            TestButton.UseVisualStyleBackColor = true;
            TestButton.Click += new System.EventHandler(TestButton_Click);
            TestButton.MouseUp += new System.Windows.Forms.MouseEventHandler(TestButton_MouseUp);
            //
            // DeleteInstanceConfigButton
            //
            DeleteInstanceConfigButton.Enabled = false;
            DeleteInstanceConfigButton.Location = new System.Drawing.Point(210, 234);
            DeleteInstanceConfigButton.Name = "DeleteInstanceConfigButton";
            DeleteInstanceConfigButton.Size = new System.Drawing.Size(75, 23);
            DeleteInstanceConfigButton.TabIndex = 57;
            DeleteInstanceConfigButton.Text = "delete";
            DeleteInstanceConfigButton.UseVisualStyleBackColor = true;
            DeleteInstanceConfigButton.Click += new System.EventHandler(DeleteInstanceConfigButton_Click);
            //
            // label23
            //
            label23.AutoSize = true;
            label23.Location = new System.Drawing.Point(32, 210);
            label23.Name = "label23";
            label23.Size = new System.Drawing.Size(37, 13);
            label23.TabIndex = 56;
            label23.Text = "my tel:";
            //
            // MyTelComboBox
            //
            MyTelComboBox.FormattingEnabled = true;
            MyTelComboBox.Items.AddRange(new object[] {
            "+441632960000",
            "+15555550100",
            "+32000000100",
            "+61000000100"});
            MyTelComboBox.Location = new System.Drawing.Point(75, 207);
            MyTelComboBox.Name = "MyTelComboBox";
            MyTelComboBox.Size = new System.Drawing.Size(129, 21);
            MyTelComboBox.TabIndex = 55;
            //
            // tabControl1
            //
            tabControl1.Alignment = System.Windows.Forms.TabAlignment.Left;
            tabControl1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            tabControl1.Controls.Add(tabPageSearch);
            tabControl1.Controls.Add(tabPageCursor);
            tabControl1.Controls.Add(tabPageModify);
            tabControl1.Controls.Add(tabPageRecord);
            tabControl1.Controls.Add(tabPageRelated);
            tabControl1.Controls.Add(tabPageHttp);
            tabControl1.Controls.Add(tabPageTelephony);
            tabControl1.Location = new System.Drawing.Point(9, 350);
            tabControl1.Multiline = true;
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new System.Drawing.Size(276, 366);
            tabControl1.TabIndex = 42;
            //
            // tabPageSearch
            //
            tabPageSearch.Controls.Add(StressButton);
            tabPageSearch.Controls.Add(label21);
            tabPageSearch.Controls.Add(textBoxFindWhat);
            tabPageSearch.Controls.Add(label20);
            tabPageSearch.Controls.Add(textBoxFindWhere);
            tabPageSearch.Controls.Add(checkBoxPictures);
            tabPageSearch.Controls.Add(textBoxOffset);
            tabPageSearch.Controls.Add(label2);
            tabPageSearch.Controls.Add(newSearchCheckBox);
            tabPageSearch.Controls.Add(label8);
            tabPageSearch.Controls.Add(textBoxContactId);
            tabPageSearch.Controls.Add(label1);
            tabPageSearch.Controls.Add(textBoxFindEmail);
            tabPageSearch.Controls.Add(label6);
            tabPageSearch.Controls.Add(label4);
            tabPageSearch.Controls.Add(label3);
            tabPageSearch.Controls.Add(textBoxFindWho);
            tabPageSearch.Controls.Add(textBoxFindLimit);
            tabPageSearch.Controls.Add(textBoxFindTel);
            tabPageSearch.Controls.Add(buttonSearch);
            tabPageSearch.Location = new System.Drawing.Point(23, 4);
            tabPageSearch.Name = "tabPageSearch";
            tabPageSearch.Padding = new System.Windows.Forms.Padding(3);
            tabPageSearch.Size = new System.Drawing.Size(249, 358);
            tabPageSearch.TabIndex = 0;
            tabPageSearch.Text = "Search";
            tabPageSearch.UseVisualStyleBackColor = true;
            //
            // StressButton
            //
            StressButton.Location = new System.Drawing.Point(170, 319);
            StressButton.Name = "StressButton";
            StressButton.Size = new System.Drawing.Size(68, 22);
            StressButton.TabIndex = 95;
            StressButton.Text = "stress";
            StressButton.UseVisualStyleBackColor = true;
            StressButton.Click += new System.EventHandler(StressButton_Click);
            //
            // label21
            //
            label21.AutoSize = true;
            label21.Location = new System.Drawing.Point(9, 114);
            label21.Name = "label21";
            label21.Size = new System.Drawing.Size(33, 13);
            label21.TabIndex = 84;
            label21.Text = "what:";
            //
            // textBoxFindWhat
            //
            textBoxFindWhat.Location = new System.Drawing.Point(53, 111);
            textBoxFindWhat.Name = "textBoxFindWhat";
            textBoxFindWhat.Size = new System.Drawing.Size(185, 20);
            textBoxFindWhat.TabIndex = 85;
            //
            // label20
            //
            label20.AutoSize = true;
            label20.Location = new System.Drawing.Point(9, 88);
            label20.Name = "label20";
            label20.Size = new System.Drawing.Size(39, 13);
            label20.TabIndex = 82;
            label20.Text = "where:";
            //
            // textBoxFindWhere
            //
            textBoxFindWhere.Location = new System.Drawing.Point(53, 85);
            textBoxFindWhere.Name = "textBoxFindWhere";
            textBoxFindWhere.Size = new System.Drawing.Size(185, 20);
            textBoxFindWhere.TabIndex = 83;
            //
            // checkBoxPictures
            //
            checkBoxPictures.AutoSize = true;
            checkBoxPictures.Checked = true;
            checkBoxPictures.CheckState = System.Windows.Forms.CheckState.Checked;
            checkBoxPictures.Location = new System.Drawing.Point(168, 165);
            checkBoxPictures.Name = "checkBoxPictures";
            checkBoxPictures.Size = new System.Drawing.Size(63, 17);
            checkBoxPictures.TabIndex = 91;
            checkBoxPictures.Text = "pictures";
            checkBoxPictures.UseVisualStyleBackColor = true;
            //
            // textBoxOffset
            //
            textBoxOffset.Location = new System.Drawing.Point(52, 189);
            textBoxOffset.Name = "textBoxOffset";
            textBoxOffset.Size = new System.Drawing.Size(84, 20);
            textBoxOffset.TabIndex = 93;
            textBoxOffset.Text = "0";
            //
            // label2
            //
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(9, 192);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(36, 13);
            label2.TabIndex = 92;
            label2.Text = "offset:";
            //
            // newSearchCheckBox
            //
            newSearchCheckBox.AutoSize = true;
            newSearchCheckBox.Checked = true;
            newSearchCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            newSearchCheckBox.Location = new System.Drawing.Point(168, 139);
            newSearchCheckBox.Name = "newSearchCheckBox";
            newSearchCheckBox.Size = new System.Drawing.Size(69, 17);
            newSearchCheckBox.TabIndex = 88;
            newSearchCheckBox.Text = "set query";
            newSearchCheckBox.UseVisualStyleBackColor = true;
            //
            // label8
            //
            label8.AutoSize = true;
            label8.Location = new System.Drawing.Point(146, 62);
            label8.Name = "label8";
            label8.Size = new System.Drawing.Size(18, 13);
            label8.TabIndex = 80;
            label8.Text = "id:";
            //
            // textBoxContactId
            //
            textBoxContactId.Location = new System.Drawing.Point(170, 59);
            textBoxContactId.Name = "textBoxContactId";
            textBoxContactId.Size = new System.Drawing.Size(68, 20);
            textBoxContactId.TabIndex = 81;
            //
            // label1
            //
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(9, 62);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(34, 13);
            label1.TabIndex = 78;
            label1.Text = "email:";
            //
            // textBoxFindEmail
            //
            textBoxFindEmail.Location = new System.Drawing.Point(53, 59);
            textBoxFindEmail.Name = "textBoxFindEmail";
            textBoxFindEmail.Size = new System.Drawing.Size(83, 20);
            textBoxFindEmail.TabIndex = 79;
            //
            // label6
            //
            label6.AutoSize = true;
            label6.Location = new System.Drawing.Point(9, 140);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(29, 13);
            label6.TabIndex = 86;
            label6.Text = "max:";
            //
            // label4
            //
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(9, 36);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(30, 13);
            label4.TabIndex = 76;
            label4.Text = "who:";
            //
            // label3
            //
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(9, 10);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(21, 13);
            label3.TabIndex = 74;
            label3.Text = "tel:";
            //
            // textBoxFindWho
            //
            textBoxFindWho.Location = new System.Drawing.Point(53, 33);
            textBoxFindWho.Name = "textBoxFindWho";
            textBoxFindWho.Size = new System.Drawing.Size(185, 20);
            textBoxFindWho.TabIndex = 77;
            //
            // textBoxFindLimit
            //
            textBoxFindLimit.Location = new System.Drawing.Point(53, 137);
            textBoxFindLimit.Name = "textBoxFindLimit";
            textBoxFindLimit.Size = new System.Drawing.Size(83, 20);
            textBoxFindLimit.TabIndex = 87;
            textBoxFindLimit.Text = "10";
            //
            // textBoxFindTel
            //
            textBoxFindTel.Location = new System.Drawing.Point(53, 7);
            textBoxFindTel.Name = "textBoxFindTel";
            textBoxFindTel.Size = new System.Drawing.Size(185, 20);
            textBoxFindTel.TabIndex = 75;
            //
            // buttonSearch
            //
            buttonSearch.Location = new System.Drawing.Point(168, 188);
            buttonSearch.Name = "buttonSearch";
            buttonSearch.Size = new System.Drawing.Size(68, 22);
            buttonSearch.TabIndex = 94;
            buttonSearch.Text = "search";
            buttonSearch.UseVisualStyleBackColor = true;
            buttonSearch.Click += new System.EventHandler(ButtonSearch_Click);
            //
            // tabPageCursor
            //
            tabPageCursor.Controls.Add(labelCursorBreakdown);
            tabPageCursor.Controls.Add(labelCursorProgress);
            tabPageCursor.Controls.Add(numericUpDownCursorMaxPageSize);
            tabPageCursor.Controls.Add(CacheFromBeginningCheckBox);
            tabPageCursor.Controls.Add(label5);
            tabPageCursor.Controls.Add(buttonClearCache);
            tabPageCursor.Controls.Add(buttonCacheCancel);
            tabPageCursor.Controls.Add(buttonCache);
            tabPageCursor.Location = new System.Drawing.Point(23, 4);
            tabPageCursor.Name = "tabPageCursor";
            tabPageCursor.Size = new System.Drawing.Size(249, 358);
            tabPageCursor.TabIndex = 2;
            tabPageCursor.Text = "Cursor";
            tabPageCursor.UseVisualStyleBackColor = true;
            //
            // labelCursorBreakdown
            //
            labelCursorBreakdown.AutoEllipsis = true;
            labelCursorBreakdown.Location = new System.Drawing.Point(9, 160);
            labelCursorBreakdown.Name = "labelCursorBreakdown";
            labelCursorBreakdown.Size = new System.Drawing.Size(237, 182);
            labelCursorBreakdown.TabIndex = 87;
            //
            // labelCursorProgress
            //
            labelCursorProgress.AutoEllipsis = true;
            labelCursorProgress.Location = new System.Drawing.Point(9, 101);
            labelCursorProgress.Name = "labelCursorProgress";
            labelCursorProgress.Size = new System.Drawing.Size(237, 41);
            labelCursorProgress.TabIndex = 87;
            labelCursorProgress.Text = "progress: (not running)";
            //
            // numericUpDownCursorMaxPageSize
            //
            numericUpDownCursorMaxPageSize.Location = new System.Drawing.Point(107, 70);
            numericUpDownCursorMaxPageSize.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            numericUpDownCursorMaxPageSize.Minimum = new decimal(new int[] {
            32768,
            0,
            0,
            -2147483648});
            numericUpDownCursorMaxPageSize.Name = "numericUpDownCursorMaxPageSize";
            numericUpDownCursorMaxPageSize.Size = new System.Drawing.Size(58, 20);
            numericUpDownCursorMaxPageSize.TabIndex = 86;
            numericUpDownCursorMaxPageSize.Value = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
            //
            // CacheFromBeginningCheckBox
            //
            CacheFromBeginningCheckBox.AutoSize = true;
            CacheFromBeginningCheckBox.Checked = true;
            CacheFromBeginningCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            CacheFromBeginningCheckBox.Location = new System.Drawing.Point(9, 45);
            CacheFromBeginningCheckBox.Name = "CacheFromBeginningCheckBox";
            CacheFromBeginningCheckBox.Size = new System.Drawing.Size(118, 17);
            CacheFromBeginningCheckBox.TabIndex = 86;
            CacheFromBeginningCheckBox.Text = "start from beginning";
            CacheFromBeginningCheckBox.UseVisualStyleBackColor = true;
            //
            // label5
            //
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(9, 72);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(85, 13);
            label5.TabIndex = 85;
            label5.Text = "ops per iteration:";
            //
            // buttonClearCache
            //
            buttonClearCache.Location = new System.Drawing.Point(171, 42);
            buttonClearCache.Name = "buttonClearCache";
            buttonClearCache.Size = new System.Drawing.Size(75, 23);
            buttonClearCache.TabIndex = 82;
            buttonClearCache.Text = "clear";
            buttonClearCache.UseVisualStyleBackColor = true;
            buttonClearCache.Click += new System.EventHandler(ButtonClearCache_Click);
            //
            // buttonCacheCancel
            //
            buttonCacheCancel.Enabled = false;
            buttonCacheCancel.Location = new System.Drawing.Point(171, 13);
            buttonCacheCancel.Name = "buttonCacheCancel";
            buttonCacheCancel.Size = new System.Drawing.Size(75, 23);
            buttonCacheCancel.TabIndex = 80;
            buttonCacheCancel.Text = "cancel";
            buttonCacheCancel.UseVisualStyleBackColor = true;
            buttonCacheCancel.Click += new System.EventHandler(ButtonCacheCancel_Click);
            //
            // buttonCache
            //
            buttonCache.Location = new System.Drawing.Point(12, 13);
            buttonCache.Name = "buttonCache";
            buttonCache.Size = new System.Drawing.Size(75, 23);
            buttonCache.TabIndex = 79;
            buttonCache.Text = "cache";
            buttonCache.UseVisualStyleBackColor = true;
            buttonCache.Click += new System.EventHandler(ButtonCache_Click);
            //
            // tabPageModify
            //
            tabPageModify.Controls.Add(comboBoxNewContactType);
            tabPageModify.Controls.Add(label19);
            tabPageModify.Controls.Add(ButtonNewContact);
            tabPageModify.Location = new System.Drawing.Point(23, 4);
            tabPageModify.Name = "tabPageModify";
            tabPageModify.Padding = new System.Windows.Forms.Padding(3);
            tabPageModify.Size = new System.Drawing.Size(249, 358);
            tabPageModify.TabIndex = 1;
            tabPageModify.Text = "Modify";
            tabPageModify.UseVisualStyleBackColor = true;
            //
            // comboBoxNewContactType
            //
            comboBoxNewContactType.FormattingEnabled = true;
            comboBoxNewContactType.Location = new System.Drawing.Point(53, 8);
            comboBoxNewContactType.Name = "comboBoxNewContactType";
            comboBoxNewContactType.Size = new System.Drawing.Size(102, 21);
            comboBoxNewContactType.TabIndex = 80;
            comboBoxNewContactType.SelectedIndexChanged += new System.EventHandler(ComboBoxNewContactType_SelectedIndexChanged);
            //
            // label19
            //
            label19.AutoSize = true;
            label19.Location = new System.Drawing.Point(9, 11);
            label19.Name = "label19";
            label19.Size = new System.Drawing.Size(30, 13);
            label19.TabIndex = 82;
            label19.Text = "type:";
            //
            // ButtonNewContact
            //
            ButtonNewContact.Location = new System.Drawing.Point(168, 6);
            ButtonNewContact.Name = "ButtonNewContact";
            ButtonNewContact.Size = new System.Drawing.Size(75, 23);
            ButtonNewContact.TabIndex = 81;
            ButtonNewContact.Text = "create";
            ButtonNewContact.UseVisualStyleBackColor = true;
            ButtonNewContact.Click += new System.EventHandler(ButtonNewContact_Click);
            //
            // tabPageRecord
            //
            tabPageRecord.Controls.Add(RelatedGroupBox);
            tabPageRecord.Controls.Add(ModifyGroupBox);
            tabPageRecord.Controls.Add(ActionsGroupBox);
            tabPageRecord.Controls.Add(SelectedRecordLabel);
            tabPageRecord.Location = new System.Drawing.Point(23, 4);
            tabPageRecord.Name = "tabPageRecord";
            tabPageRecord.Size = new System.Drawing.Size(249, 358);
            tabPageRecord.TabIndex = 8;
            tabPageRecord.Text = "Record";
            tabPageRecord.UseVisualStyleBackColor = true;
            //
            // RelatedGroupBox
            //
            RelatedGroupBox.Controls.Add(GetRelatedDataButton);
            RelatedGroupBox.Controls.Add(label32);
            RelatedGroupBox.Controls.Add(label33);
            RelatedGroupBox.Controls.Add(GetRelatedDataTypesCheckedListBox);
            RelatedGroupBox.Controls.Add(OffsetNud);
            RelatedGroupBox.Controls.Add(CountNud);
            RelatedGroupBox.Controls.Add(label9);
            RelatedGroupBox.Enabled = false;
            RelatedGroupBox.Location = new System.Drawing.Point(3, 190);
            RelatedGroupBox.Name = "RelatedGroupBox";
            RelatedGroupBox.Size = new System.Drawing.Size(243, 165);
            RelatedGroupBox.TabIndex = 104;
            RelatedGroupBox.TabStop = false;
            RelatedGroupBox.Text = "related";
            //
            // GetRelatedDataButton
            //
            GetRelatedDataButton.Location = new System.Drawing.Point(162, 133);
            GetRelatedDataButton.Name = "GetRelatedDataButton";
            GetRelatedDataButton.Size = new System.Drawing.Size(75, 23);
            GetRelatedDataButton.TabIndex = 108;
            GetRelatedDataButton.Text = "get";
            GetRelatedDataButton.UseVisualStyleBackColor = true;
            GetRelatedDataButton.Click += new System.EventHandler(GetRelatedDataButton_Click);
            //
            // label32
            //
            label32.AutoSize = true;
            label32.Location = new System.Drawing.Point(1, 138);
            label32.Name = "label32";
            label32.Size = new System.Drawing.Size(36, 13);
            label32.TabIndex = 107;
            label32.Text = "offset:";
            //
            // label33
            //
            label33.AutoSize = true;
            label33.Location = new System.Drawing.Point(82, 138);
            label33.Name = "label33";
            label33.Size = new System.Drawing.Size(37, 13);
            label33.TabIndex = 106;
            label33.Text = "count:";
            //
            // GetRelatedDataTypesCheckedListBox
            //
            GetRelatedDataTypesCheckedListBox.CheckOnClick = true;
            GetRelatedDataTypesCheckedListBox.FormattingEnabled = true;
            GetRelatedDataTypesCheckedListBox.Location = new System.Drawing.Point(45, 18);
            GetRelatedDataTypesCheckedListBox.Name = "GetRelatedDataTypesCheckedListBox";
            GetRelatedDataTypesCheckedListBox.Size = new System.Drawing.Size(197, 94);
            GetRelatedDataTypesCheckedListBox.TabIndex = 103;
            GetRelatedDataTypesCheckedListBox.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(GetRelatedDataTypesCheckedListBox_ItemCheck);
            //
            // OffsetNud
            //
            OffsetNud.Location = new System.Drawing.Point(45, 136);
            OffsetNud.Name = "OffsetNud";
            OffsetNud.Size = new System.Drawing.Size(31, 20);
            OffsetNud.TabIndex = 104;
            //
            // CountNud
            //
            CountNud.Location = new System.Drawing.Point(125, 136);
            CountNud.Name = "CountNud";
            CountNud.Size = new System.Drawing.Size(31, 20);
            CountNud.TabIndex = 105;
            CountNud.Value = new decimal(new int[] {
            50,
            0,
            0,
            0});
            //
            // label9
            //
            label9.AutoSize = true;
            label9.Location = new System.Drawing.Point(1, 16);
            label9.Name = "label9";
            label9.Size = new System.Drawing.Size(35, 13);
            label9.TabIndex = 102;
            label9.Text = "types:";
            //
            // ModifyGroupBox
            //
            ModifyGroupBox.Controls.Add(buttonDelete);
            ModifyGroupBox.Controls.Add(buttonUpdate);
            ModifyGroupBox.Enabled = false;
            ModifyGroupBox.Location = new System.Drawing.Point(3, 50);
            ModifyGroupBox.Name = "ModifyGroupBox";
            ModifyGroupBox.Size = new System.Drawing.Size(243, 49);
            ModifyGroupBox.TabIndex = 103;
            ModifyGroupBox.TabStop = false;
            ModifyGroupBox.Text = "modify";
            //
            // buttonDelete
            //
            buttonDelete.Location = new System.Drawing.Point(165, 19);
            buttonDelete.Name = "buttonDelete";
            buttonDelete.Size = new System.Drawing.Size(75, 23);
            buttonDelete.TabIndex = 91;
            buttonDelete.Text = "delete";
            buttonDelete.UseVisualStyleBackColor = true;
            buttonDelete.Click += new System.EventHandler(ButtonDelete_Click);
            //
            // buttonUpdate
            //
            buttonUpdate.Location = new System.Drawing.Point(84, 19);
            buttonUpdate.Name = "buttonUpdate";
            buttonUpdate.Size = new System.Drawing.Size(75, 23);
            buttonUpdate.TabIndex = 90;
            buttonUpdate.Text = "update";
            buttonUpdate.UseVisualStyleBackColor = true;
            buttonUpdate.Click += new System.EventHandler(ButtonUpdate_Click);
            //
            // ActionsGroupBox
            //
            ActionsGroupBox.Controls.Add(SelectedActionLabel);
            ActionsGroupBox.Controls.Add(buttonDoAction);
            ActionsGroupBox.Controls.Add(buttonGetActions);
            ActionsGroupBox.Enabled = false;
            ActionsGroupBox.Location = new System.Drawing.Point(3, 105);
            ActionsGroupBox.Name = "ActionsGroupBox";
            ActionsGroupBox.Size = new System.Drawing.Size(243, 79);
            ActionsGroupBox.TabIndex = 102;
            ActionsGroupBox.TabStop = false;
            ActionsGroupBox.Text = "actions";
            //
            // SelectedActionLabel
            //
            SelectedActionLabel.AutoEllipsis = true;
            SelectedActionLabel.Location = new System.Drawing.Point(6, 48);
            SelectedActionLabel.Name = "SelectedActionLabel";
            SelectedActionLabel.RoundedColor = System.Drawing.SystemColors.Control;
            SelectedActionLabel.Size = new System.Drawing.Size(150, 23);
            SelectedActionLabel.TabIndex = 107;
            SelectedActionLabel.Text = "(select an action)";
            SelectedActionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            SelectedActionLabel.UseMnemonic = false;
            //
            // buttonDoAction
            //
            buttonDoAction.Enabled = false;
            buttonDoAction.Location = new System.Drawing.Point(162, 48);
            buttonDoAction.Name = "buttonDoAction";
            buttonDoAction.Size = new System.Drawing.Size(75, 23);
            buttonDoAction.TabIndex = 106;
            buttonDoAction.Text = "do action";
            buttonDoAction.UseVisualStyleBackColor = true;
            buttonDoAction.Click += new System.EventHandler(button_AddinAction_ClickAsync);
            //
            // buttonGetActions
            //
            buttonGetActions.Location = new System.Drawing.Point(162, 19);
            buttonGetActions.Name = "buttonGetActions";
            buttonGetActions.Size = new System.Drawing.Size(75, 23);
            buttonGetActions.TabIndex = 104;
            buttonGetActions.Text = "get actions";
            buttonGetActions.Click += new System.EventHandler(ButtonGetActions_Click);
            //
            // SelectedRecordLabel
            //
            SelectedRecordLabel.AutoEllipsis = true;
            SelectedRecordLabel.Location = new System.Drawing.Point(4, 0);
            SelectedRecordLabel.Name = "SelectedRecordLabel";
            SelectedRecordLabel.RoundedColor = System.Drawing.SystemColors.Control;
            SelectedRecordLabel.Size = new System.Drawing.Size(243, 47);
            SelectedRecordLabel.TabIndex = 87;
            SelectedRecordLabel.Text = "(select an address book record)";
            SelectedRecordLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            SelectedRecordLabel.UseMnemonic = false;
            //
            // tabPageRelated
            //
            tabPageRelated.Controls.Add(DateTimePickerRelFrom);
            tabPageRelated.Controls.Add(DateTimePickerRelTo);
            tabPageRelated.Controls.Add(label29);
            tabPageRelated.Controls.Add(label14);
            tabPageRelated.Controls.Add(SearchRelatedDataButton);
            tabPageRelated.Controls.Add(label31);
            tabPageRelated.Controls.Add(textBoxRelatedEmail);
            tabPageRelated.Controls.Add(SearchRelatedDataTypesCheckedListBox);
            tabPageRelated.Controls.Add(numericUpDownRelatedDataOffset);
            tabPageRelated.Controls.Add(label28);
            tabPageRelated.Controls.Add(numericUpDownRelatedDataCount);
            tabPageRelated.Controls.Add(label27);
            tabPageRelated.Controls.Add(label24);
            tabPageRelated.Location = new System.Drawing.Point(23, 4);
            tabPageRelated.Name = "tabPageRelated";
            tabPageRelated.Size = new System.Drawing.Size(249, 358);
            tabPageRelated.TabIndex = 7;
            tabPageRelated.Text = "Related";
            tabPageRelated.UseVisualStyleBackColor = true;
            //
            // DateTimePickerRelFrom
            //
            DateTimePickerRelFrom.CustomFormat = "yyyy-MM-dd HH:mm:ss";
            DateTimePickerRelFrom.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            DateTimePickerRelFrom.Location = new System.Drawing.Point(52, 144);
            DateTimePickerRelFrom.Name = "DateTimePickerRelFrom";
            DateTimePickerRelFrom.Size = new System.Drawing.Size(194, 20);
            DateTimePickerRelFrom.TabIndex = 110;
            DateTimePickerRelFrom.Value = new System.DateTime(2021, 1, 1, 0, 0, 1, 0);
            //
            // DateTimePickerRelTo
            //
            DateTimePickerRelTo.CustomFormat = "yyyy-MM-dd HH:mm:ss";
            DateTimePickerRelTo.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            DateTimePickerRelTo.Location = new System.Drawing.Point(52, 170);
            DateTimePickerRelTo.Name = "DateTimePickerRelTo";
            DateTimePickerRelTo.Size = new System.Drawing.Size(194, 20);
            DateTimePickerRelTo.TabIndex = 109;
            DateTimePickerRelTo.Value = new System.DateTime(2022, 12, 31, 23, 59, 59, 0);
            //
            // label29
            //
            label29.AutoSize = true;
            label29.Location = new System.Drawing.Point(7, 173);
            label29.Name = "label29";
            label29.Size = new System.Drawing.Size(19, 13);
            label29.TabIndex = 107;
            label29.Text = "to:";
            //
            // label14
            //
            label14.AutoSize = true;
            label14.Location = new System.Drawing.Point(7, 147);
            label14.Name = "label14";
            label14.Size = new System.Drawing.Size(30, 13);
            label14.TabIndex = 105;
            label14.Text = "from:";
            //
            // SearchRelatedDataButton
            //
            SearchRelatedDataButton.Location = new System.Drawing.Point(171, 222);
            SearchRelatedDataButton.Name = "SearchRelatedDataButton";
            SearchRelatedDataButton.Size = new System.Drawing.Size(75, 23);
            SearchRelatedDataButton.TabIndex = 104;
            SearchRelatedDataButton.Text = "search";
            SearchRelatedDataButton.UseVisualStyleBackColor = true;
            SearchRelatedDataButton.Click += new System.EventHandler(SearchRelatedDataButton_Click);
            //
            // label31
            //
            label31.AutoSize = true;
            label31.Location = new System.Drawing.Point(7, 199);
            label31.Name = "label31";
            label31.Size = new System.Drawing.Size(34, 13);
            label31.TabIndex = 95;
            label31.Text = "email:";
            //
            // textBoxRelatedEmail
            //
            textBoxRelatedEmail.Location = new System.Drawing.Point(52, 196);
            textBoxRelatedEmail.Name = "textBoxRelatedEmail";
            textBoxRelatedEmail.Size = new System.Drawing.Size(194, 20);
            textBoxRelatedEmail.TabIndex = 96;
            //
            // SearchRelatedDataTypesCheckedListBox
            //
            SearchRelatedDataTypesCheckedListBox.CheckOnClick = true;
            SearchRelatedDataTypesCheckedListBox.FormattingEnabled = true;
            SearchRelatedDataTypesCheckedListBox.Location = new System.Drawing.Point(49, 3);
            SearchRelatedDataTypesCheckedListBox.Name = "SearchRelatedDataTypesCheckedListBox";
            SearchRelatedDataTypesCheckedListBox.Size = new System.Drawing.Size(197, 94);
            SearchRelatedDataTypesCheckedListBox.TabIndex = 2;
            SearchRelatedDataTypesCheckedListBox.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(SearchRelatedDataTypesCheckedListBox_ItemCheck);
            //
            // numericUpDownRelatedDataOffset
            //
            numericUpDownRelatedDataOffset.Location = new System.Drawing.Point(49, 118);
            numericUpDownRelatedDataOffset.Name = "numericUpDownRelatedDataOffset";
            numericUpDownRelatedDataOffset.Size = new System.Drawing.Size(67, 20);
            numericUpDownRelatedDataOffset.TabIndex = 3;
            //
            // label28
            //
            label28.AutoSize = true;
            label28.Location = new System.Drawing.Point(4, 120);
            label28.Name = "label28";
            label28.Size = new System.Drawing.Size(36, 13);
            label28.TabIndex = 88;
            label28.Text = "offset:";
            //
            // numericUpDownRelatedDataCount
            //
            numericUpDownRelatedDataCount.Location = new System.Drawing.Point(174, 118);
            numericUpDownRelatedDataCount.Name = "numericUpDownRelatedDataCount";
            numericUpDownRelatedDataCount.Size = new System.Drawing.Size(72, 20);
            numericUpDownRelatedDataCount.TabIndex = 4;
            numericUpDownRelatedDataCount.Value = new decimal(new int[] {
            50,
            0,
            0,
            0});
            //
            // label27
            //
            label27.AutoSize = true;
            label27.Location = new System.Drawing.Point(130, 120);
            label27.Name = "label27";
            label27.Size = new System.Drawing.Size(37, 13);
            label27.TabIndex = 3;
            label27.Text = "count:";
            //
            // label24
            //
            label24.AutoSize = true;
            label24.Location = new System.Drawing.Point(4, 3);
            label24.Name = "label24";
            label24.Size = new System.Drawing.Size(35, 13);
            label24.TabIndex = 0;
            label24.Text = "types:";
            //
            // tabPageHttp
            //
            tabPageHttp.Controls.Add(SecurityProtocolCheckedListBox);
            tabPageHttp.Controls.Add(ValidateCertsCheckBox);
            tabPageHttp.Controls.Add(label25);
            tabPageHttp.Controls.Add(UpdateSecurityProtocolButton);
            tabPageHttp.Controls.Add(buttonHttpStop);
            tabPageHttp.Controls.Add(buttonHttpListen);
            tabPageHttp.Controls.Add(textBoxHttpPrefix);
            tabPageHttp.Controls.Add(label7);
            tabPageHttp.Location = new System.Drawing.Point(23, 4);
            tabPageHttp.Name = "tabPageHttp";
            tabPageHttp.Size = new System.Drawing.Size(249, 358);
            tabPageHttp.TabIndex = 5;
            tabPageHttp.Text = "HTTP";
            tabPageHttp.UseVisualStyleBackColor = true;
            //
            // SecurityProtocolCheckedListBox
            //
            SecurityProtocolCheckedListBox.FormattingEnabled = true;
            SecurityProtocolCheckedListBox.Location = new System.Drawing.Point(83, 91);
            SecurityProtocolCheckedListBox.Name = "SecurityProtocolCheckedListBox";
            SecurityProtocolCheckedListBox.Size = new System.Drawing.Size(163, 94);
            SecurityProtocolCheckedListBox.TabIndex = 7;
            SecurityProtocolCheckedListBox.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(SecurityProtocolCheckedListBox_ItemCheck);
            //
            // ValidateCertsCheckBox
            //
            ValidateCertsCheckBox.AutoSize = true;
            ValidateCertsCheckBox.Checked = true;
            ValidateCertsCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            ValidateCertsCheckBox.Location = new System.Drawing.Point(83, 68);
            ValidateCertsCheckBox.Name = "ValidateCertsCheckBox";
            ValidateCertsCheckBox.Size = new System.Drawing.Size(117, 17);
            ValidateCertsCheckBox.TabIndex = 6;
            ValidateCertsCheckBox.Text = "validate certificates";
            ValidateCertsCheckBox.UseVisualStyleBackColor = true;
            ValidateCertsCheckBox.CheckedChanged += new System.EventHandler(ValidateCertsCheckBox_CheckedChanged);
            //
            // label25
            //
            label25.AutoSize = true;
            label25.Location = new System.Drawing.Point(9, 91);
            label25.Name = "label25";
            label25.Size = new System.Drawing.Size(68, 13);
            label25.TabIndex = 5;
            label25.Text = "ssl protocols:";
            //
            // UpdateSecurityProtocolButton
            //
            UpdateSecurityProtocolButton.Location = new System.Drawing.Point(171, 191);
            UpdateSecurityProtocolButton.Name = "UpdateSecurityProtocolButton";
            UpdateSecurityProtocolButton.Size = new System.Drawing.Size(75, 23);
            UpdateSecurityProtocolButton.TabIndex = 4;
            UpdateSecurityProtocolButton.Text = "update";
            UpdateSecurityProtocolButton.UseVisualStyleBackColor = true;
            UpdateSecurityProtocolButton.Click += new System.EventHandler(UpdateSecurityProtocolButton_Click);
            //
            // buttonHttpStop
            //
            buttonHttpStop.Enabled = false;
            buttonHttpStop.Location = new System.Drawing.Point(164, 39);
            buttonHttpStop.Name = "buttonHttpStop";
            buttonHttpStop.Size = new System.Drawing.Size(75, 23);
            buttonHttpStop.TabIndex = 3;
            buttonHttpStop.Text = "stop";
            buttonHttpStop.UseVisualStyleBackColor = true;
            buttonHttpStop.Click += new System.EventHandler(ButtonHttpStop_Click);
            //
            // buttonHttpListen
            //
            buttonHttpListen.Location = new System.Drawing.Point(83, 39);
            buttonHttpListen.Name = "buttonHttpListen";
            buttonHttpListen.Size = new System.Drawing.Size(75, 23);
            buttonHttpListen.TabIndex = 2;
            buttonHttpListen.Text = "listen";
            buttonHttpListen.UseVisualStyleBackColor = true;
            buttonHttpListen.Click += new System.EventHandler(ButtonHttpListen_Click);
            //
            // textBoxHttpPrefix
            //
            textBoxHttpPrefix.Enabled = false;
            textBoxHttpPrefix.Location = new System.Drawing.Point(83, 13);
            textBoxHttpPrefix.Name = "textBoxHttpPrefix";
            textBoxHttpPrefix.Size = new System.Drawing.Size(163, 20);
            textBoxHttpPrefix.TabIndex = 1;
            textBoxHttpPrefix.Text = "http://127.0.0.1:21049/";
            //
            // label7
            //
            label7.AutoSize = true;
            label7.Enabled = false;
            label7.Location = new System.Drawing.Point(9, 16);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(35, 13);
            label7.TabIndex = 0;
            label7.Text = "prefix:";
            //
            // tabPageTelephony
            //
            tabPageTelephony.Controls.Add(label22);
            tabPageTelephony.Controls.Add(MyExtnTextBox);
            tabPageTelephony.Controls.Add(buttonShowCallControls);
            tabPageTelephony.Controls.Add(buttonLoadDemoDevice);
            tabPageTelephony.Location = new System.Drawing.Point(23, 4);
            tabPageTelephony.Name = "tabPageTelephony";
            tabPageTelephony.Padding = new System.Windows.Forms.Padding(3);
            tabPageTelephony.Size = new System.Drawing.Size(249, 358);
            tabPageTelephony.TabIndex = 6;
            tabPageTelephony.Text = "Telephony";
            tabPageTelephony.UseVisualStyleBackColor = true;
            //
            // label22
            //
            label22.AutoSize = true;
            label22.Location = new System.Drawing.Point(14, 9);
            label22.Name = "label22";
            label22.Size = new System.Drawing.Size(46, 13);
            label22.TabIndex = 5;
            label22.Text = "my extn:";
            //
            // MyExtnTextBox
            //
            MyExtnTextBox.Location = new System.Drawing.Point(67, 6);
            MyExtnTextBox.Name = "MyExtnTextBox";
            MyExtnTextBox.Size = new System.Drawing.Size(176, 20);
            MyExtnTextBox.TabIndex = 4;
            MyExtnTextBox.Text = "2265";
            MyExtnTextBox.TextChanged += new System.EventHandler(MyExtnTextBox_TextChanged);
            //
            // buttonShowCallControls
            //
            buttonShowCallControls.Location = new System.Drawing.Point(17, 87);
            buttonShowCallControls.Name = "buttonShowCallControls";
            buttonShowCallControls.Size = new System.Drawing.Size(226, 23);
            buttonShowCallControls.TabIndex = 3;
            buttonShowCallControls.Text = "toggle call controls";
            buttonShowCallControls.UseVisualStyleBackColor = true;
            buttonShowCallControls.Click += new System.EventHandler(ButtonShowCallControls_Click);
            //
            // buttonLoadDemoDevice
            //
            buttonLoadDemoDevice.Location = new System.Drawing.Point(17, 58);
            buttonLoadDemoDevice.Name = "buttonLoadDemoDevice";
            buttonLoadDemoDevice.Size = new System.Drawing.Size(226, 23);
            buttonLoadDemoDevice.TabIndex = 2;
            buttonLoadDemoDevice.Text = "(re) load";
            buttonLoadDemoDevice.UseVisualStyleBackColor = true;
            buttonLoadDemoDevice.Click += new System.EventHandler(ButtonLoadDemoDevice_Click);
            //
            // SelectedInstanceComboBox
            //
            SelectedInstanceComboBox.FormattingEnabled = true;
            SelectedInstanceComboBox.Location = new System.Drawing.Point(35, 178);
            SelectedInstanceComboBox.Name = "SelectedInstanceComboBox";
            SelectedInstanceComboBox.Size = new System.Drawing.Size(250, 21);
            SelectedInstanceComboBox.TabIndex = 42;
            SelectedInstanceComboBox.SelectedIndexChanged += new System.EventHandler(SelectedInstanceComboBox_SelectedIndexChanged);
            //
            // comboBoxAddin
            //
            comboBoxAddin.AllItems = ((System.Collections.Generic.List<object>)(resources.GetObject("comboBoxAddin.AllItems")));
            comboBoxAddin.DisplayMember = "Description";
            comboBoxAddin.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            comboBoxAddin.Enabled = false;
            comboBoxAddin.FormattingEnabled = true;
            comboBoxAddin.IntegralHeight = false;
            comboBoxAddin.Location = new System.Drawing.Point(35, 25);
            comboBoxAddin.Name = "comboBoxAddin";
            comboBoxAddin.Size = new System.Drawing.Size(250, 21);
            comboBoxAddin.TabIndex = 54;
            comboBoxAddin.Text = "Addin";
            comboBoxAddin.DrawItem += new System.Windows.Forms.DrawItemEventHandler(ComboBoxAddin_DrawItem);
            comboBoxAddin.SelectedIndexChanged += new System.EventHandler(ComboBoxAddin_SelectedIndexChanged);
            comboBoxAddin.DropDownClosed += new System.EventHandler(ComboBoxAddin_DropDownClosed);
            comboBoxAddin.TextChanged += new System.EventHandler(ComboBoxAddin_TextChanged);
            //
            // splitContainer1
            //
            splitContainer1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            splitContainer1.Location = new System.Drawing.Point(322, 12);
            splitContainer1.Name = "splitContainer1";
            splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            //
            // splitContainer1.Panel1
            //
            splitContainer1.Panel1.Controls.Add(LogTreeView);
            splitContainer1.Panel1.Controls.Add(toolStrip1);
            splitContainer1.Panel1.Controls.Add(callControl1);
            //
            // splitContainer1.Panel2
            //
            splitContainer1.Panel2.Controls.Add(logDataGridView);
            splitContainer1.Size = new System.Drawing.Size(450, 754);
            splitContainer1.SplitterDistance = 495;
            splitContainer1.TabIndex = 41;
            //
            // LogTreeView
            //
            LogTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            LogTreeView.HideSelection = false;
            LogTreeView.Location = new System.Drawing.Point(0, 25);
            LogTreeView.Name = "LogTreeView";
            LogTreeView.Size = new System.Drawing.Size(450, 470);
            LogTreeView.TabIndex = 0;
            LogTreeView.NodeCreated += new System.EventHandler<System.Windows.Forms.TreeViewEventArgs>(LogTreeView_NodeCreated);
            LogTreeView.NodeMouseHover += new System.Windows.Forms.TreeNodeMouseHoverEventHandler(LogTreeView_NodeMouseHover);
            LogTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(LogTreeView_AfterSelect);
            LogTreeView.KeyUp += new System.Windows.Forms.KeyEventHandler(LogTreeView_KeyUp);
            LogTreeView.MouseUp += new System.Windows.Forms.MouseEventHandler(LogTreeView_MouseUp);
            //
            // toolStrip1
            //
            toolStrip1.ImageScalingSize = new System.Drawing.Size(40, 40);
            toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            AutoScrollToolStripButton,
            toolStripSeparator1,
            SearchToolStripTextBox});
            toolStrip1.Location = new System.Drawing.Point(0, 0);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.Padding = new System.Windows.Forms.Padding(0);
            toolStrip1.Size = new System.Drawing.Size(450, 25);
            toolStrip1.TabIndex = 0;
            //
            // AutoScrollToolStripButton
            //
            AutoScrollToolStripButton.Checked = true;
            AutoScrollToolStripButton.CheckOnClick = true;
            AutoScrollToolStripButton.CheckState = System.Windows.Forms.CheckState.Checked;
            AutoScrollToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            AutoScrollToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("AutoScrollToolStripButton.Image")));
            AutoScrollToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            AutoScrollToolStripButton.Name = "AutoScrollToolStripButton";
            AutoScrollToolStripButton.Size = new System.Drawing.Size(70, 22);
            AutoScrollToolStripButton.Text = "Auto-scroll";
            AutoScrollToolStripButton.CheckedChanged += new System.EventHandler(AutoScrollToolStripButton_CheckedChanged);
            //
            // toolStripSeparator1
            //
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            //
            // SearchToolStripTextBox
            //
            SearchToolStripTextBox.AutoSize = false;
            SearchToolStripTextBox.Font = new System.Drawing.Font("Segoe UI", 9F);
            SearchToolStripTextBox.Name = "SearchToolStripTextBox";
            SearchToolStripTextBox.Size = new System.Drawing.Size(100, 25);
            SearchToolStripTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(SearchToolStripTextBox_KeyDown);
            SearchToolStripTextBox.TextChanged += new System.EventHandler(SearchToolStripTextBox_TextChanged);
            //
            // callControl1
            //
            callControl1.AutoSize = true;
            callControl1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            callControl1.Enabled = false;
            callControl1.Location = new System.Drawing.Point(0, 0);
            callControl1.Margin = new System.Windows.Forms.Padding(0);
            callControl1.Name = "callControl1";
            callControl1.ShowCallDetails = true;
            callControl1.Size = new System.Drawing.Size(456, 301);
            callControl1.TabIndex = 3;
            callControl1.Visible = false;
            //
            // logDataGridView
            //
            logDataGridView.AllowUserToAddRows = false;
            logDataGridView.AllowUserToDeleteRows = false;
            logDataGridView.AllowUserToResizeRows = false;
            logDataGridView.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            logDataGridView.BackgroundColor = System.Drawing.Color.White;
            logDataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            logDataGridView.ColumnHeadersHeight = 58;
            logDataGridView.ContextMenuStrip = LogOptionsContextMenuStrip;
            dataGridViewCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,204);
            dataGridViewCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            logDataGridView.DefaultCellStyle = dataGridViewCellStyle;
            logDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            logDataGridView.Location = new System.Drawing.Point(0, 0);
            logDataGridView.Name = "logDataGridView";
            logDataGridView.ReadOnly = true;
            logDataGridView.RowHeadersVisible = false;
            logDataGridView.RowHeadersWidth = 102;
            logDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            logDataGridView.Size = new System.Drawing.Size(450, 255);
            logDataGridView.TabIndex = 88;
            logDataGridView.DoubleClick += new System.EventHandler(LogDataGridView_DoubleClick);
            //
            // LogOptionsContextMenuStrip
            //
            LogOptionsContextMenuStrip.ImageScalingSize = new System.Drawing.Size(40, 40);
            LogOptionsContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            TraceMenuItem,
            DebugMenuItem,
            InfoMenuItem,
            WarningMenuItem,
            ErrorMenuItem,
            HttpInMenuItem,
            HttpOutMenuItem});
            LogOptionsContextMenuStrip.Name = "LogOptionsContextMenuStrip";
            LogOptionsContextMenuStrip.ShowCheckMargin = true;
            LogOptionsContextMenuStrip.ShowImageMargin = false;
            LogOptionsContextMenuStrip.Size = new System.Drawing.Size(128, 158);
            //
            // TraceMenuItem
            //
            TraceMenuItem.Checked = true;
            TraceMenuItem.CheckOnClick = true;
            TraceMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            TraceMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            TraceMenuItem.Name = "TraceMenuItem";
            TraceMenuItem.Size = new System.Drawing.Size(127, 22);
            TraceMenuItem.Tag = "5";
            TraceMenuItem.Text = "Trace";
            TraceMenuItem.Click += new System.EventHandler(LogLevelMenuItem_Click);
            //
            // DebugMenuItem
            //
            DebugMenuItem.Name = "DebugMenuItem";
            DebugMenuItem.Size = new System.Drawing.Size(127, 22);
            DebugMenuItem.Tag = "4";
            DebugMenuItem.Text = "Debug";
            DebugMenuItem.Click += new System.EventHandler(LogLevelMenuItem_Click);
            //
            // InfoMenuItem
            //
            InfoMenuItem.Name = "InfoMenuItem";
            InfoMenuItem.Size = new System.Drawing.Size(127, 22);
            InfoMenuItem.Tag = "3";
            InfoMenuItem.Text = "Info";
            InfoMenuItem.Click += new System.EventHandler(LogLevelMenuItem_Click);
            //
            // WarningMenuItem
            //
            WarningMenuItem.Name = "WarningMenuItem";
            WarningMenuItem.Size = new System.Drawing.Size(127, 22);
            WarningMenuItem.Tag = "2";
            WarningMenuItem.Text = "Warning";
            WarningMenuItem.Click += new System.EventHandler(LogLevelMenuItem_Click);
            //
            // ErrorMenuItem
            //
            ErrorMenuItem.Name = "ErrorMenuItem";
            ErrorMenuItem.Size = new System.Drawing.Size(127, 22);
            ErrorMenuItem.Tag = "1";
            ErrorMenuItem.Text = "Error";
            ErrorMenuItem.Click += new System.EventHandler(LogLevelMenuItem_Click);
            //
            // HttpInMenuItem
            //
            HttpInMenuItem.Name = "HttpInMenuItem";
            HttpInMenuItem.Size = new System.Drawing.Size(127, 22);
            HttpInMenuItem.Text = "HTTP In";
            HttpInMenuItem.CheckedChanged += new System.EventHandler(HttpInMenuItem_CheckedChanged);
            //
            // HttpOutMenuItem
            //
            HttpOutMenuItem.Name = "HttpOutMenuItem";
            HttpOutMenuItem.Size = new System.Drawing.Size(127, 22);
            HttpOutMenuItem.Text = "HTTP Out";
            HttpOutMenuItem.CheckedChanged += new System.EventHandler(HttpOutMenuItem_CheckedChanged);
            //
            // MainForm
            //
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(784, 778);
            Controls.Add(pictureBoxPicture);
            Controls.Add(splitContainer1);
            Controls.Add(panel1);
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            Name = "MainForm";
            StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            Text = "CRM Addins Test App";
            FormClosing += new System.Windows.Forms.FormClosingEventHandler(MainForm_FormClosing);
            Load += new System.EventHandler(MainForm_Load);
            Shown += new System.EventHandler(MainForm_Shown);
            ((System.ComponentModel.ISupportInitialize)pictureBoxPicture).EndInit();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)IconPictureBox).EndInit();
            tabControl1.ResumeLayout(false);
            tabPageSearch.ResumeLayout(false);
            tabPageSearch.PerformLayout();
            tabPageCursor.ResumeLayout(false);
            tabPageCursor.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)numericUpDownCursorMaxPageSize).EndInit();
            tabPageModify.ResumeLayout(false);
            tabPageModify.PerformLayout();
            tabPageRecord.ResumeLayout(false);
            RelatedGroupBox.ResumeLayout(false);
            RelatedGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)OffsetNud).EndInit();
            ((System.ComponentModel.ISupportInitialize)CountNud).EndInit();
            ModifyGroupBox.ResumeLayout(false);
            ActionsGroupBox.ResumeLayout(false);
            tabPageRelated.ResumeLayout(false);
            tabPageRelated.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)numericUpDownRelatedDataOffset).EndInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownRelatedDataCount).EndInit();
            tabPageHttp.ResumeLayout(false);
            tabPageHttp.PerformLayout();
            tabPageTelephony.ResumeLayout(false);
            tabPageTelephony.PerformLayout();
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel1.PerformLayout();
            splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)logDataGridView).EndInit();
            LogOptionsContextMenuStrip.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
