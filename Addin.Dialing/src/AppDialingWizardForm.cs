/*
 * A two-page Windows Forms wizard that records how to recognise another application's window: its
 * process name, window class, form caption and an exclude flag. The landing page offers a choice
 * of application type, and only the standard-application option leads to the second page. There,
 * dragging the aim control over a window fills the three text boxes from that window. Save closes
 * the dialog with OK once at least one value is present, and the caller then reads the public
 * properties. The aim handlers hide and re-show Owner, so detection relies on the form having an
 * owner.
 */
using System.Linq;
namespace Addin.Dialing
{
   using System;
   using System.ComponentModel;
   using System.Diagnostics;
   using System.Drawing;
   using System.Windows.Forms;
   using IXRIRIX.Common;
   using IXRIRIX.Common.Addin.Dialing.Configuration;
   using IXRIRIX.Common.Branding;
   using IXRIRIX.Common.Core;
   using IXRIRIX.Common.Extensions;
   using IXRIRIX.Common.Localization;
   using IXRIRIX.Common.Windows.Components;
   using IXRIRIX.Common.Windows.Controls;
   using IXRIRIX.Common.Windows.Extensions;
   using IXRIRIX.Common.Windows.Native;
   using IXRIRIX.Common.Windows.Utils;

   [BrandableProperty("Font", "GeneralFont")]
   public class AppDialingWizardForm : Form
   {
      /// <summary>
      /// Written back into intrLabel when a drag stops, replacing the text of the last window aimed
      /// at.
      /// </summary>
      public const string
         Instructions = "(Drag the target icon to the textbox that contains the telephone number)";

      /// <summary>
      /// Text of the last window that refilled the boxes. It is not cleared when a drag stops, so
      /// aiming again at a window with the same text leaves any manual edits untouched.
      /// </summary>
      private string _prevPotentialTel;

      private IContainer components;
      private TablessControl tablessControl1;
      private TabPage landingTabPage;
      private TabPage stdTabPage;
      private RadioButton stdWindowAppRadioButton;
      private RadioButton radioButton3;
      private RadioButton radioButton2;
      private RadioButton radioButton1;
      private Panel panel1;
      private Button nextButton;
      private Button button1;
      private Button prevButton;
      private Label intrLabel;
      private TextBox appTextBox;
      private TextBox tbTextBox;
      private TextBox formTextBox;
      private Label label5;
      private Label label4;
      private Label label3;
      private Label label2;
      private AimControl AimControl1;
      private CheckBox excludeCheckBox;
      private TranslatableFormComponent translatableFormComponent1;
      private TableLayoutPanel tableLayoutPanel1;
      private Label label1;
      private Label label6;
      private Label label7;
      private Label label9;
      private Label label10;
      private Label label11;
      private Label label12;
      private Label label13;
      private Label label14;

      public AppDialingWizardForm()
      {
         InitializeComponent();
         this.ApplyBranding();

         this.ProcessId = Process.GetCurrentProcess().Id;

         this.translatableFormComponent1.Owner = this;
      }

      private int ProcessId { get; }

      public string ProcessName
      {
         get => this.appTextBox.Text;
         set => this.appTextBox.Text = value;
      }

      public string ClassName
      {
         get => this.tbTextBox.Text;
         set => this.tbTextBox.Text = value;
      }

      public bool Exclude
      {
         get => this.excludeCheckBox.Checked;
         set => this.excludeCheckBox.Checked = value;
      }

      public string FormName
      {
         get => this.formTextBox.Text;
         set => this.formTextBox.Text = value;
      }

      /// <summary>
      /// The getter maps every landing-page choice except the standard-application one to Unknown.
      /// The setter acts only on StdApp and ignores other values; it jumps to the second page and
      /// refreshes the buttons directly.
      /// </summary>
      public InfoType SelectedType
      {
         get => this.stdWindowAppRadioButton.Checked ? InfoType.StdApp : InfoType.Unknown;
         set
         {
            if (value == InfoType.StdApp)
            {
               this.stdWindowAppRadioButton.Checked = true;
               this.tablessControl1.SelectedTab = this.stdTabPage;
               this.OnSelectedTabChanged();
            }
         }
      }

      private void AppDialingWizardForm_Load(object sender, EventArgs e)
      {
         this.translatableFormComponent1.Translate();
      }

      /// <summary>
      /// Shared by both buttons, with prev set for Previous. On the landing page, Next advances
      /// only when the standard-application option is checked; otherwise it does nothing. Button
      /// states are refreshed through the tab control's Selected event.
      /// </summary>
      private void NextPage( bool prev )
      {
         if (this.tablessControl1.SelectedTab == this.landingTabPage)
         {
            if (prev)
            {
               return;
            }

            if (this.stdWindowAppRadioButton.Checked)
            {
               this.tablessControl1.SelectedTab = this.stdTabPage;
            }

            return;
         }

         if (this.tablessControl1.SelectedTab == this.stdTabPage)
         {
            if (prev)
            {
               this.tablessControl1.SelectedTab = this.landingTabPage;
               return;
            }

            // For example, process "notepad" with an empty form and class passes this check.
            // Setting DialogResult below then closes the modal dialog.
            if (this.appTextBox.Text.IsNullOrEmpty() &&
                this.formTextBox.Text.IsNullOrEmpty() &&
                this.tbTextBox.Text.IsNullOrEmpty())
            {
               MessageBoxUtils.Show("Please enter at least one of the values");
               return;
            }

            this.DialogResult = DialogResult.OK;
            return;
         }

         return;
      }

      private void NextButton_Click(object sender, EventArgs e)
      {
         NextPage(false);
      }

      private void PrevButton_Click(object sender, EventArgs e)
      {
         NextPage(true);
      }

      private void OnSelectedTabChanged()
      {
         var selectedTab = this.tablessControl1.SelectedTab;
         // Resets the text first, so that going back to the landing page turns "Save" into "Next"
         // again.
         this.nextButton.Text = "Next";

         if (selectedTab == this.landingTabPage)
         {
            this.prevButton.Enabled = false;
            this.nextButton.Enabled = true;
            return;
         }

         if (selectedTab == this.stdTabPage)
         {
            this.prevButton.Enabled = true;
            this.nextButton.Enabled = true;
            this.nextButton.Text = "Save";
         }
      }

      private void AimControl1_Started(object sender, EventArgs e)
      {
         // Owner stays hidden until Stopped shows it again. The icon shows the unknown state until
         // a number is parsed.
         this.Owner.Hide();
         this.Cursor = Cursors.Cross;
         this.AimControl1.BackgroundImage = Properties.Resources.Unknown16;
      }

      private void AimControl1_Stopped(object sender, EventArgs e)
      {
         this.AimControl1.BackgroundImage = Properties.Resources.Target16;
         this.intrLabel.Text = Instructions;
         this.Cursor = Cursors.Default;
         this.Owner.Show();
      }

      private void AimControl1_Aimed(object sender, IXRIRIX.Common.Windows.Controls.AimControl.AimedEventArgs e)
      {
         string winClass = e.Window.GetClassName();
         bool belongsToCurrentProcess = e.Window.BelongsToTheCurrentProcess;
         int detectionEnabled = 1;
         // Takes the last of the aimed window's parents, in GetParents order, that has text and is
         // still a window. If there is none, it falls back to the aimed window itself.
         Window window = e.Window.GetParents().Where((Window w) => !w.GetText().IsNullOrEmpty())
                          .LastOrDefault((Window f) => f.IsWindow());
         if (window == null && e.Window.IsWindow())
            window = e.Window;

         // detectionEnabled is fixed at 1, so this is true exactly when the window belongs to
         // another process.
         bool isExternalWindow = detectionEnabled != 0 && !belongsToCurrentProcess;
         string text = e.Window.GetText();
         // Aimed fires repeatedly during a drag. The boxes are refilled only when the window text
         // changes.
         if (text != _prevPotentialTel)
         {
            this.intrLabel.Text = text;
            PreparedNumber[] numbers = PreparedNumber.ParseSimpleText(text).ToArray();
            // A tick means the text parsed into at least one number.
            this.AimControl1.BackgroundImage = numbers.Any() ? Properties.Resources.Tick16 : Properties.Resources.Unknown16;
            this.appTextBox.Text = isExternalWindow ? e.Window.GetProcessName() : string.Empty;
            // Class names starting with "WindowsForms10." in any case are left blank. For example,
            // "WindowsForms10.EDIT" gives an empty box, while "Edit" is kept.
            this.tbTextBox.Text = isExternalWindow
               ? winClass.StartsWith("WindowsForms10.", StringComparison.OrdinalIgnoreCase) ? string.Empty : winClass
               : string.Empty;
            // This is null when no window with text was found.
            this.formTextBox.Text = isExternalWindow ? window?.GetText() : string.Empty;
            _prevPotentialTel = text;
         }

         // Only windows of other processes get a highlight frame.
         e.ShowFrame = isExternalWindow;
      }

      private void TablessControl1_Selected(object sender, TabControlEventArgs e)
      {
         this.OnSelectedTabChanged();
      }

      private void label10_Click(object sender, EventArgs e)
      {
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing && this.components != null)
         {
            this.components.Dispose();
         }

         base.Dispose(disposing);
      }

      /// <summary>
      /// button1 carries DialogResult.Cancel, so Cancel closes the dialog without code.
      /// radioButton1 starts checked, so Next on the landing page does nothing until the
      /// standard-application option is chosen. prevButton starts hidden and disabled.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new Container();
         this.panel1 = new Panel();
         this.prevButton = new Button();
         this.nextButton = new Button();
         this.button1 = new Button();
         this.tablessControl1 = new TablessControl();
         this.landingTabPage = new TabPage();
         this.stdWindowAppRadioButton = new RadioButton();
         this.radioButton3 = new RadioButton();
         this.radioButton2 = new RadioButton();
         this.radioButton1 = new RadioButton();
         this.stdTabPage = new TabPage();
         this.excludeCheckBox = new CheckBox();
         this.intrLabel = new Label();
         this.appTextBox = new TextBox();
         this.tbTextBox = new TextBox();
         this.formTextBox = new TextBox();
         this.label5 = new Label();
         this.label4 = new Label();
         this.label3 = new Label();
         this.label2 = new Label();
         this.AimControl1 = new AimControl();
         this.translatableFormComponent1 = new TranslatableFormComponent(this.components);
         this.tableLayoutPanel1 = new TableLayoutPanel();
         this.label1 = new Label();
         this.label6 = new Label();
         this.label7 = new Label();
         this.label9 = new Label();
         this.label10 = new Label();
         this.label11 = new Label();
         this.label12 = new Label();
         this.label13 = new Label();
         this.label14 = new Label();
         this.panel1.SuspendLayout();
         this.tablessControl1.SuspendLayout();
         this.landingTabPage.SuspendLayout();
         this.stdTabPage.SuspendLayout();
         this.tableLayoutPanel1.SuspendLayout();
         this.SuspendLayout();
         // 
         // panel1
         // 
         this.panel1.Controls.Add(this.prevButton);
         this.panel1.Controls.Add(this.nextButton);
         this.panel1.Controls.Add(this.button1);
         this.panel1.Dock = DockStyle.Bottom;
         this.panel1.Location = new Point(0, 320);
         this.panel1.Name = "panel1";
         this.panel1.Size = new Size(441, 40);
         this.panel1.TabIndex = 1;
         // 
         // prevButton
         // 
         this.prevButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
         this.prevButton.Enabled = false;
         this.prevButton.Location = new Point(194, 6);
         this.prevButton.Name = "prevButton";
         this.prevButton.Size = new Size(75, 23);
         this.prevButton.TabIndex = 2;
         this.prevButton.Text = "Previous";
         this.prevButton.UseVisualStyleBackColor = true;
         this.prevButton.Visible = false;
         this.prevButton.Click += new EventHandler(this.PrevButton_Click);
         // 
         // nextButton
         // 
         this.nextButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
         this.nextButton.Location = new Point(275, 6);
         this.nextButton.Name = "nextButton";
         this.nextButton.Size = new Size(75, 23);
         this.nextButton.TabIndex = 1;
         this.nextButton.Text = "Next";
         this.nextButton.UseVisualStyleBackColor = true;
         this.nextButton.Click += new EventHandler(this.NextButton_Click);
         // 
         // button1
         // 
         this.button1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
         this.button1.DialogResult = DialogResult.Cancel;
         this.button1.Location = new Point(356, 6);
         this.button1.Name = "button1";
         this.button1.Size = new Size(75, 23);
         this.button1.TabIndex = 0;
         this.button1.Text = "Cancel";
         this.button1.UseVisualStyleBackColor = true;
         // 
         // tablessControl1
         // 
         this.tablessControl1.Controls.Add(this.landingTabPage);
         this.tablessControl1.Controls.Add(this.stdTabPage);
         this.tablessControl1.Dock = DockStyle.Fill;
         this.tablessControl1.Location = new Point(0, 0);
         this.tablessControl1.Name = "tablessControl1";
         this.tablessControl1.SelectedIndex = 0;
         this.tablessControl1.Size = new Size(441, 320);
         this.tablessControl1.TabIndex = 0;
         this.tablessControl1.Selected += new TabControlEventHandler(this.TablessControl1_Selected);
         // 
         // landingTabPage
         // 
         this.landingTabPage.Controls.Add(this.stdWindowAppRadioButton);
         this.landingTabPage.Controls.Add(this.radioButton3);
         this.landingTabPage.Controls.Add(this.radioButton2);
         this.landingTabPage.Controls.Add(this.radioButton1);
         this.landingTabPage.Location = new Point(4, 22);
         this.landingTabPage.Name = "landingTabPage";
         this.landingTabPage.Padding = new Padding(3);
         this.landingTabPage.Size = new Size(433, 294);
         this.landingTabPage.TabIndex = 0;
         this.landingTabPage.Text = "tabPage1";
         this.landingTabPage.UseVisualStyleBackColor = true;
         // 
         // stdWindowAppRadioButton
         // 
         this.stdWindowAppRadioButton.AutoSize = true;
         this.stdWindowAppRadioButton.Location = new Point(28, 98);
         this.stdWindowAppRadioButton.Name = "stdWindowAppRadioButton";
         this.stdWindowAppRadioButton.Size = new Size(255, 17);
         this.stdWindowAppRadioButton.TabIndex = 3;
         this.stdWindowAppRadioButton.Text = "Any other types of standard Windows application";
         this.stdWindowAppRadioButton.UseVisualStyleBackColor = true;
         // 
         // radioButton3
         // 
         this.radioButton3.AutoSize = true;
         this.radioButton3.Location = new Point(28, 75);
         this.radioButton3.Name = "radioButton3";
         this.radioButton3.Size = new Size(85, 17);
         this.radioButton3.TabIndex = 2;
         this.radioButton3.Text = "radioButton3";
         this.radioButton3.UseVisualStyleBackColor = true;
         // 
         // radioButton2
         // 
         this.radioButton2.AutoSize = true;
         this.radioButton2.Location = new Point(28, 52);
         this.radioButton2.Name = "radioButton2";
         this.radioButton2.Size = new Size(85, 17);
         this.radioButton2.TabIndex = 1;
         this.radioButton2.Text = "radioButton2";
         this.radioButton2.UseVisualStyleBackColor = true;
         // 
         // radioButton1
         // 
         this.radioButton1.AutoSize = true;
         this.radioButton1.Checked = true;
         this.radioButton1.Location = new Point(28, 29);
         this.radioButton1.Name = "radioButton1";
         this.radioButton1.Size = new Size(85, 17);
         this.radioButton1.TabIndex = 0;
         this.radioButton1.TabStop = true;
         this.radioButton1.Text = "radioButton1";
         this.radioButton1.UseVisualStyleBackColor = true;
         // 
         // stdTabPage
         // 
         this.stdTabPage.Controls.Add(this.tableLayoutPanel1);
         this.stdTabPage.Controls.Add(this.excludeCheckBox);
         this.stdTabPage.Controls.Add(this.intrLabel);
         this.stdTabPage.Controls.Add(this.appTextBox);
         this.stdTabPage.Controls.Add(this.tbTextBox);
         this.stdTabPage.Controls.Add(this.formTextBox);
         this.stdTabPage.Controls.Add(this.label5);
         this.stdTabPage.Controls.Add(this.label4);
         this.stdTabPage.Controls.Add(this.label3);
         this.stdTabPage.Controls.Add(this.label2);
         this.stdTabPage.Controls.Add(this.AimControl1);
         this.stdTabPage.Location = new Point(4, 22);
         this.stdTabPage.Name = "stdTabPage";
         this.stdTabPage.Padding = new Padding(3);
         this.stdTabPage.Size = new Size(433, 294);
         this.stdTabPage.TabIndex = 1;
         this.stdTabPage.Text = "standardWindowsAppTabPage";
         this.stdTabPage.UseVisualStyleBackColor = true;
         // 
         // excludeCheckBox
         // 
         this.excludeCheckBox.AutoSize = true;
         this.excludeCheckBox.Location = new Point(97, 268);
         this.excludeCheckBox.Name = "excludeCheckBox";
         this.excludeCheckBox.Size = new Size(64, 17);
         this.excludeCheckBox.TabIndex = 13;
         this.excludeCheckBox.Text = "Exclude";
         this.excludeCheckBox.UseVisualStyleBackColor = true;
         // 
         // intrLabel
         // 
         this.intrLabel.Location = new Point(123, 145);
         this.intrLabel.Name = "intrLabel";
         this.intrLabel.Size = new Size(295, 34);
         this.intrLabel.TabIndex = 9;
         this.intrLabel.Text = Instructions;
         this.intrLabel.TextAlign = ContentAlignment.MiddleLeft;
         // 
         // appTextBox
         // 
         this.appTextBox.Location = new Point(97, 186);
         this.appTextBox.Name = "appTextBox";
         this.appTextBox.Size = new Size(325, 20);
         this.appTextBox.TabIndex = 7;
         // 
         // tbTextBox
         // 
         this.tbTextBox.Location = new Point(97, 239);
         this.tbTextBox.Name = "tbTextBox";
         this.tbTextBox.Size = new Size(325, 20);
         this.tbTextBox.TabIndex = 6;
         // 
         // formTextBox
         // 
         this.formTextBox.Location = new Point(97, 213);
         this.formTextBox.Name = "formTextBox";
         this.formTextBox.Size = new Size(325, 20);
         this.formTextBox.TabIndex = 5;
         // 
         // label5
         // 
         this.label5.AutoSize = true;
         this.label5.Location = new Point(8, 242);
         this.label5.Name = "label5";
         this.label5.Size = new Size(51, 13);
         this.label5.TabIndex = 4;
         this.label5.Text = "Text box:";
         // 
         // label4
         // 
         this.label4.AutoSize = true;
         this.label4.Location = new Point(8, 218);
         this.label4.Name = "label4";
         this.label4.Size = new Size(33, 13);
         this.label4.TabIndex = 3;
         this.label4.Text = "Form:";
         // 
         // label3
         // 
         this.label3.AutoSize = true;
         this.label3.Location = new Point(8, 189);
         this.label3.Name = "label3";
         this.label3.Size = new Size(62, 13);
         this.label3.TabIndex = 2;
         this.label3.Text = "Application:";
         // 
         // label2
         // 
         this.label2.AutoSize = true;
         this.label2.Location = new Point(8, 156);
         this.label2.Name = "label2";
         this.label2.Size = new Size(42, 13);
         this.label2.TabIndex = 1;
         this.label2.Text = "Detect:";
         // 
         // AimControl1
         // 
         this.AimControl1.BackgroundImage = Properties.Resources.Target16;
         this.AimControl1.BackgroundImageLayout = ImageLayout.Center;
         this.AimControl1.Location = new Point(94, 151);
         this.AimControl1.Name = "AimControl1";
         this.AimControl1.Size = new Size(24, 24);
         this.AimControl1.TabIndex = 10;
         this.AimControl1.Started += new EventHandler(this.AimControl1_Started);
         this.AimControl1.Stopped += new EventHandler(this.AimControl1_Stopped);
         this.AimControl1.Aimed += new EventHandler<AimControl.AimedEventArgs>(this.AimControl1_Aimed);
         // 
         // tableLayoutPanel1
         // 
         this.tableLayoutPanel1.AutoSize = true;
         this.tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
         this.tableLayoutPanel1.ColumnCount = 2;
         this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
         this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
         this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
         this.tableLayoutPanel1.Controls.Add(this.label6, 0, 1);
         this.tableLayoutPanel1.Controls.Add(this.label7, 1, 1);
         this.tableLayoutPanel1.Controls.Add(this.label9, 0, 2);
         this.tableLayoutPanel1.Controls.Add(this.label10, 1, 2);
         this.tableLayoutPanel1.Controls.Add(this.label11, 0, 3);
         this.tableLayoutPanel1.Controls.Add(this.label12, 1, 3);
         this.tableLayoutPanel1.Controls.Add(this.label13, 0, 4);
         this.tableLayoutPanel1.Controls.Add(this.label14, 1, 4);
         this.tableLayoutPanel1.Dock = DockStyle.Top;
         this.tableLayoutPanel1.Location = new Point(3, 3);
         this.tableLayoutPanel1.Name = "tableLayoutPanel1";
         this.tableLayoutPanel1.RowCount = 5;
         this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
         this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
         this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
         this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
         this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
         this.tableLayoutPanel1.Size = new Size(427, 115);
         this.tableLayoutPanel1.TabIndex = 14;
         // 
         // label1
         // 
         this.label1.Anchor = AnchorStyles.Left;
         this.label1.AutoSize = true;
         this.tableLayoutPanel1.SetColumnSpan(this.label1, 2);
         this.label1.Location = new Point(5, 5);
         this.label1.Margin = new Padding(5);
         this.label1.Name = "label1";
         this.label1.Size = new Size(247, 13);
         this.label1.TabIndex = 0;
         this.label1.Text = "A detection process is used to learn the application";
         // 
         // label6
         // 
         this.label6.Anchor = AnchorStyles.Left;
         this.label6.AutoSize = true;
         this.label6.Location = new Point(5, 28);
         this.label6.Margin = new Padding(5);
         this.label6.Name = "label6";
         this.label6.Size = new Size(16, 13);
         this.label6.TabIndex = 0;
         this.label6.Text = "1)";
         // 
         // label7
         // 
         this.label7.Anchor = AnchorStyles.Left;
         this.label7.AutoSize = true;
         this.label7.Location = new Point(31, 28);
         this.label7.Margin = new Padding(5);
         this.label7.Name = "label7";
         this.label7.Size = new Size(147, 13);
         this.label7.TabIndex = 0;
         this.label7.Text = "Click on the target icon below";
         // 
         // label9
         // 
         this.label9.Anchor = AnchorStyles.Left;
         this.label9.AutoSize = true;
         this.label9.Location = new Point(5, 51);
         this.label9.Margin = new Padding(5);
         this.label9.Name = "label9";
         this.label9.Size = new Size(16, 13);
         this.label9.TabIndex = 0;
         this.label9.Text = "2)";
         // 
         // label10
         // 
         this.label10.Anchor = AnchorStyles.Left;
         this.label10.AutoSize = true;
         this.label10.Location = new Point(31, 51);
         this.label10.Margin = new Padding(5);
         this.label10.Name = "label10";
         this.label10.Size = new Size(338, 13);
         this.label10.TabIndex = 0;
         this.label10.Text = "Drag the target icon to the textbox that contains the telephone number";
         this.label10.Click += new EventHandler(this.label10_Click);
         // 
         // label11
         // 
         this.label11.Anchor = AnchorStyles.Left;
         this.label11.AutoSize = true;
         this.label11.Location = new Point(5, 74);
         this.label11.Margin = new Padding(5);
         this.label11.Name = "label11";
         this.label11.Size = new Size(16, 13);
         this.label11.TabIndex = 0;
         this.label11.Text = "3)";
         // 
         // label12
         // 
         this.label12.Anchor = AnchorStyles.Left;
         this.label12.AutoSize = true;
         this.label12.Location = new Point(31, 74);
         this.label12.Margin = new Padding(5);
         this.label12.Name = "label12";
         this.label12.Size = new Size(357, 13);
         this.label12.TabIndex = 0;
         this.label12.Text = "Release the mouse button when the target is above the telephone number";
         this.label12.Click += new EventHandler(this.label10_Click);
         // 
         // label13
         // 
         this.label13.Anchor = AnchorStyles.Left;
         this.label13.AutoSize = true;
         this.label13.Location = new Point(5, 97);
         this.label13.Margin = new Padding(5);
         this.label13.Name = "label13";
         this.label13.Size = new Size(16, 13);
         this.label13.TabIndex = 0;
         this.label13.Text = "4)";
         // 
         // label14
         // 
         this.label14.Anchor = AnchorStyles.Left;
         this.label14.AutoSize = true;
         this.label14.Location = new Point(31, 97);
         this.label14.Margin = new Padding(5);
         this.label14.Name = "label14";
         this.label14.Size = new Size(234, 13);
         this.label14.TabIndex = 0;
         this.label14.Text = "Edit the values below to best suit the application";
         this.label14.Click += new EventHandler(this.label10_Click);
         // 
         // AppDialingWizardForm
         // 
         this.AutoScaleDimensions = new SizeF(6F, 13F);
         this.AutoScaleMode = AutoScaleMode.Font;
         this.ClientSize = new Size(441, 360);
         this.Controls.Add(this.tablessControl1);
         this.Controls.Add(this.panel1);
         this.FormBorderStyle = FormBorderStyle.FixedSingle;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "AppDialingWizardForm";
         this.ShowIcon = false;
         this.ShowInTaskbar = false;
         this.Text = "Application Dialing Wizard";
         this.Load += new EventHandler(this.AppDialingWizardForm_Load);
         this.panel1.ResumeLayout(false);
         this.tablessControl1.ResumeLayout(false);
         this.landingTabPage.ResumeLayout(false);
         this.landingTabPage.PerformLayout();
         this.stdTabPage.ResumeLayout(false);
         this.stdTabPage.PerformLayout();
         this.tableLayoutPanel1.ResumeLayout(false);
         this.tableLayoutPanel1.PerformLayout();
         this.ResumeLayout(false);
      }
   }
}
