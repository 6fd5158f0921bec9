/*
 * Shows a preview of one call in a Windows Forms control. Setting Call subscribes to its change
 * events and runs UpdateCall, which picks the other party as Contact (the caller for incoming
 * calls, otherwise the called party). The Contact setter subscribes to the contact and its action
 * collection, then fills the labels, avatar and notes and rebuilds the action buttons. Clicking a
 * button raises PerformCrmAction with that action's view model. Call is stored before Contact is
 * derived from it, because contact refreshes read Call to fill the second line.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics.Default.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Windows;
using IXRIRIX.Common.Windows.Components;
using IXRIRIX.Common.Windows.Controls;
using IXRIRIX.Common.Windows.Extensions;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.Windows.Controls;
using IXRIRIX.Presentation.Windows.Properties;
using IXRIRIX.Presentation.Windows.Utils;

namespace IXRIRIX.Presentation.Windows.Fragments
{
	[BrandableField("BackColor", "PreviewWindowEndpointBackColor", "epLabel")]
	[BrandableField("ForeColor", "PreviewWindowEndpointForeColor", "epLabel")]
	[BrandableField("BackColor", "PreviewWindowDurationBackColor", "durationLabel")]
	[BrandableField("ForeColor", "PreviewWindowDurationForeColor", "durationLabel")]
	[BrandableProperty("ShowEndpoint", "PreviewWindowShowEndpointBoolean")]
	public class CallPreviewControlFragment2 : BaseControl, ICrmAddinActionFragment, IFragment, IHookStateThumbnailImageProfileProvider
	{
		/// <summary>
		/// Read only in UpdateCall, so a change shows up on the next call refresh and not at once.
		/// </summary>
		private bool ShowEndpoint { get; set; } = true;

		public CallPreviewControlFragment2()
		{
			InitializeComponent();
			// Runs after InitializeComponent so the child labels named in the class attributes
			// already exist when branding is applied.
			ComponentExtensions.ApplyBranding(this);
		}

		[Browsable(false)]
		[Brandable("GeneralDirectionIncomingImage")]
		public Image IncomingImage { get; set; }

		[Browsable(false)]
		[Brandable("GeneralDirectionOutgoingImage")]
		public Image OutgoingImage { get; set; }

		[Browsable(false)]
		[Brandable("GeneralFont")]
		public override Font Font { get => base.Font; set => base.Font = value; }

		private MergedCallViewModel _call;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public MergedCallViewModel Call
		{
			get { return _call; }
			set
			{
				if (_call != null)
				{
					// Detach from the old call before replacing it, so a call that is no longer
					// shown cannot keep updating this control.
					_call.PropertyChanged -= CallOnPropertyChanged;
				}

				// Assigned before UpdateCall because UpdateCall sets Contact, whose refresh reads
				// Call to build the second line.
				_call = value;

				if (_call != null)
				{
					_call.PropertyChanged += CallOnPropertyChanged;
				}

				// Runs for null as well, which clears every field and hides the endpoint label.
				UpdateCall();
			}
		}


		private ContactViewModel _contact;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ContactViewModel Contact
		{
			get
			{
				return _contact;
			}
			set
			{
				// Handlers are removed from the outgoing contact so its changes stop reaching this
				// control.
				if (_contact != null)
				{
					((ViewModel)Contact).PropertyChanged -= ContactOnPropertyChanged;
					_contact.Actions.CollectionChanged -= ActionsOnCollectionChanged;
					_contact.Actions.ItemPropertyChanged -= ActionsOnItemPropertyChanged;
				}

				// Setting the same contact again first unsubscribes and then resubscribes, so
				// handlers are never attached twice.
				_contact = value;

				if (_contact != null)
				{
					((ViewModel)_contact).PropertyChanged += ContactOnPropertyChanged;
					_contact.Actions.CollectionChanged += ActionsOnCollectionChanged;
					_contact.Actions.ItemPropertyChanged += ActionsOnItemPropertyChanged;
					// Only a non-null contact triggers a refresh; setting null keeps the last
					// text, picture and action buttons on screen.
					UpdateContact();
					ReloadActions();
				}
			}
		}

		private void ActionsOnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only visibility changes affect which buttons exist, so other item changes are
			// ignored to avoid rebuilding the panel.
			if (e.PropertyName == "IsVisible")
			{
				ReloadActions();
			}
		}

		private void ActionsOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			ReloadActions();
		}

		private void ContactOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The property name narrows the refresh: labels and avatar update on any change, but
			// actions and notes only on a full refresh or a change to their own property.
			UpdateContact(e.PropertyName);
		}
		
		private void UpdateContact(string propertyName = null)
		{
			// Name is preferred; Department is used only when Name is null or empty.
			string _line2 = Contact?.Name;

			if (_line2.IsNullOrEmpty())
			{
				_line2 = Contact?.Department;
			}

			// Empty parts are dropped, so a contact with number "555" and no name or department
			// shows "555" with no trailing space.
			string _line1 = string.Join(" ", new[]
			{
				Contact?.Number, _line2
			}.WhereIsNotNullOrEmpty());

			// For example, number "555" and name "Ann" give "555 Ann"; with no name but department
			// "Sales" it gives "555 Sales".
			this.line1Label.Text = _line1;

			if (Call != null)
			{
				// This is the opposite party to the one chosen as Contact in UpdateCall, so line 2
				// shows this side of the call.
				ContactViewModel caller = Call.Direction == CallDirection.Incoming ? Call.Called : Call.Caller;

				string _line4 = string.Join(" ", new[]
				{
					caller?.Number, caller?.Name
				}.WhereIsNotNullOrEmpty());

				// When Call is null this label keeps its previous text; UpdateCall clears it in
				// that case.
				this.line2Label.Text = _line4;
			}

			// A null contact or thumbnail sets the image to null, which also removes the designer
			// placeholder.
			avatarPictureBox.Image = Contact?.ThumbnailWithHookState?.ToImage();

			if (propertyName.IsNullOrEmpty() || propertyName == "Actions")
			{
				// With an empty action list the panel is not rebuilt here, so buttons from an
				// earlier list can stay until the collection events rebuild it.
				if (Contact?.Actions?.Any() == true)
				{
					ReloadActions();
				}
			}

			if (propertyName.IsNullOrEmpty() || propertyName == "AllNotes")
			{
				// Notes are joined with " | "; a null contact gives an empty box.
				var notesTextBoxText =
					Contact.IfNull(()=> string.Empty, m => string.Join(" | ",m.AllNotes.ToEnumerableWithNullCheck()));
				notesTextBox.Text = notesTextBoxText;
			}
		}

		public event EventHandler<CrmAddinActionViewModelEventArgs> PerformCrmAction;

		private void CrmActionOnClick(object sender, System.EventArgs e)
		{
			var vm = ((Control)sender).Tag.Cast<CrmAddinActionViewModel>();
			PerformCrmAction.Raise(this, new CrmAddinActionViewModelEventArgs(vm));
		}

		private void ReloadActions()
		{
			// Only visible actions are shown, sorted by Ordinal; a null contact yields an empty
			// array so the panel is still cleared.
			CrmAddinActionViewModel[] _actions = Contact?.Actions
				.Where(w =>
				{
					return w.IsVisible;
				})
				.OrderBy(o =>
				{
					return o.Ordinal;
				}).ToArray() ?? new CrmAddinActionViewModel[0];

			// The callback raises PerformCrmAction for the clicked action. The control's BackColor
			// and toolTip1 are passed along. For visible actions with Ordinal 3 and 2 and a hidden
			// one with Ordinal 1, the buttons appear in the order 2, 3.
			PopulationUtils.PopulateVPanelWithCrmActionsCombinedButton(actionsTableLayoutPanel, _actions, BackColor,
				null,
				null,
				vm => { PerformCrmAction.Raise(this, new CrmAddinActionViewModelEventArgs(vm)); }, toolTip1);
		}

		/// <summary>
		/// Created on first access and then reused; the thumbnail size is 47 by 47.
		/// </summary>
		public IXRIRIX.Presentation.Misc.HookStateThumbnailImageProfile ThumbnailWithHookStateProfile => _thumbnailWithHookStateProfile 
		                                                                                             ?? (_thumbnailWithHookStateProfile = new Misc.HookStateThumbnailImageProfile()
		{
			ImageSize = new Common.Graphics.Primitives.UcSizeF(47,47)
		});

		private IXRIRIX.Presentation.Misc.HookStateThumbnailImageProfile _thumbnailWithHookStateProfile;

		/// <summary>
		/// A null property name means a full refresh; otherwise only the parts tied to that
		/// property are updated. The endpoint label and direction icon are updated on every change.
		/// </summary>
		private void UpdateCall(string propertyName = null)
		{
			if (Call == null)
			{
				epLabel.Visible = false;
				line1Label.Text = string.Empty;
				line2Label.Text = string.Empty;
				avatarPictureBox.Image = null;
				notesTextBox.Text = string.Empty;
				durationLabel.Text = string.Empty;
				return;
			}

			// The endpoint label shows only when branding allows it and the call has a non-empty
			// endpoint name.
			epLabel.Visible = ShowEndpoint && !Call.EndpointName.IsNullOrEmpty();
			epLabel.Text = Call.EndpointName;
			var incoming = Call.Direction == CallDirection.Incoming;

			// A null name means a full refresh; only Caller or Called changes reassign the
			// contact, which rewires its handlers.
			if (propertyName == null || propertyName == "Caller" || propertyName == "Called")
			{
				// For an incoming call the other party is the caller, otherwise it is the called
				// party.
				Contact = incoming ? Call.Caller : Call.Called;
			}

			// Set on every change because Direction changes are not filtered for separately.
			dirPictureBox.Image = incoming ? this.IncomingImage : this.OutgoingImage;

			// Unlike the check above, an empty property name also counts as a full refresh here.
			if (propertyName.IsNullOrEmpty() || propertyName == "TranslatedDuration")
			{
				durationLabel.Text = Call.TranslatedDuration;
			}
			
		}

		private void UpdateAll()
		{
			// UpdateCall runs first so Contact already matches the current call when the contact
			// fields are refreshed.
			UpdateCall();
			UpdateContact();
		}

		private void CallOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			UpdateCall(e.PropertyName);
		}

		private void label1_Click(object sender, System.EventArgs e)
		{

		}

		private void tableLayoutPanel2_Paint(object sender, PaintEventArgs e)
		{

		}

		private void CallPreviewControlFragment2_Load(object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// Owns toolTip1 and nonTranslableControlsComponent1, which are constructed with it, so
		/// Dispose releases them together.
		/// </summary>
		private IContainer components;
		private Label line1Label;
		private Label line2Label;
		private PictureBox avatarPictureBox;
		private PictureBox dirPictureBox;
		private HoverImageExtenderProvider hoverImageExtenderProvider1;
		private ToolTip toolTip1;
		private TableLayoutPanel tableLayoutPanel1;
		private Panel panel1;
		private TableLayoutPanel tableLayoutPanel3;
		private Label durationLabel;
		private TextBox notesTextBox;
		private VirtualFlowLayoutPanel actionsTableLayoutPanel;
		private NonTranslableControlsComponent nonTranslableControlsComponent1;
		private Label epLabel;

		protected override void Dispose(bool disposing)
		{
			// Only managed disposal releases the container; a finalizer-path call skips it.
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds a three-column, two-row grid. The avatar spans both rows in the first column. The
		/// name lines and direction icon sit in the middle of the first row, and the action buttons
		/// on the right. The notes, endpoint and duration strip fills the second row under the last
		/// two columns. Layout is suspended during setup and resumed at the end so it is computed
		/// once. Labels showing call data are marked not translatable so their text is left as set.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.line1Label = new Label();
			this.line2Label = new Label();
			this.avatarPictureBox = new PictureBox();
			this.dirPictureBox = new PictureBox();
			this.hoverImageExtenderProvider1 = new HoverImageExtenderProvider();
			this.toolTip1 = new ToolTip(this.components);
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.tableLayoutPanel3 = new TableLayoutPanel();
			this.durationLabel = new Label();
			this.notesTextBox = new TextBox();
			this.epLabel = new Label();
			this.panel1 = new Panel();
			this.actionsTableLayoutPanel = new VirtualFlowLayoutPanel();
			this.nonTranslableControlsComponent1 = new NonTranslableControlsComponent(this.components);
			((ISupportInitialize)this.avatarPictureBox).BeginInit();
			((ISupportInitialize)this.dirPictureBox).BeginInit();
			this.tableLayoutPanel1.SuspendLayout();
			this.tableLayoutPanel3.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// line1Label
			this.line1Label.AutoSize = true;
			this.line1Label.BackColor = Color.Transparent;
			this.line1Label.ForeColor = Color.Navy;
			this.line1Label.Location = new Point(4, 8);
			this.line1Label.Margin = new Padding(4, 0, 4, 0);
			this.line1Label.Name = "line1Label";
			this.line1Label.Size = new Size(42, 20);
			this.line1Label.TabIndex = 1;
			this.line1Label.Text = "line1";
			this.nonTranslableControlsComponent1.SetTranslatable(this.line1Label, TranslatableState.NotTranslatable);
			// line2Label
			this.line2Label.AutoSize = true;
			this.line2Label.BackColor = Color.Transparent;
			this.line2Label.ForeColor = Color.Navy;
			this.line2Label.Location = new Point(28, 35);
			this.line2Label.Margin = new Padding(4, 0, 4, 0);
			this.line2Label.Name = "line2Label";
			this.line2Label.Size = new Size(42, 20);
			this.line2Label.TabIndex = 1;
			this.line2Label.Text = "line2";
			this.nonTranslableControlsComponent1.SetTranslatable(this.line2Label, TranslatableState.NotTranslatable);
			// avatarPictureBox
			this.avatarPictureBox.Anchor = AnchorStyles.Left;
			this.avatarPictureBox.Image = Resources.placeholder32;
			this.avatarPictureBox.Location = new Point(0, 16);
			this.avatarPictureBox.Margin = new Padding(0);
			this.avatarPictureBox.Name = "avatarPictureBox";
			this.tableLayoutPanel1.SetRowSpan(this.avatarPictureBox, 2);
			this.avatarPictureBox.Size = new Size(70, 72);
			this.avatarPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
			this.avatarPictureBox.TabIndex = 8;
			this.avatarPictureBox.TabStop = false;
			// dirPictureBox
			this.dirPictureBox.Image = Resources.placeholder16;
			this.dirPictureBox.Location = new Point(10, 38);
			this.dirPictureBox.Margin = new Padding(4, 5, 4, 5);
			this.dirPictureBox.Name = "dirPictureBox";
			this.dirPictureBox.Size = new Size(15, 15);
			this.dirPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
			this.dirPictureBox.TabIndex = 2;
			this.dirPictureBox.TabStop = false;
			// tableLayoutPanel1
			this.tableLayoutPanel1.ColumnCount = 3;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.avatarPictureBox, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.panel1, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.actionsTableLayoutPanel, 2, 0);
			this.tableLayoutPanel1.Dock = DockStyle.Fill;
			this.tableLayoutPanel1.Location = new Point(0, 0);
			this.tableLayoutPanel1.Margin = new Padding(4, 5, 4, 5);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.Size = new Size(1167, 105);
			this.tableLayoutPanel1.TabIndex = 13;
			// tableLayoutPanel3
			this.tableLayoutPanel3.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.tableLayoutPanel3.AutoSize = true;
			this.tableLayoutPanel3.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel3.ColumnCount = 3;
			this.tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel3, 2);
			this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel3.Controls.Add(this.durationLabel, 2, 0);
			this.tableLayoutPanel3.Controls.Add(this.notesTextBox, 0, 0);
			this.tableLayoutPanel3.Controls.Add(this.epLabel, 1, 0);
			this.tableLayoutPanel3.Location = new Point(70, 78);
			this.tableLayoutPanel3.Margin = new Padding(0);
			this.tableLayoutPanel3.Name = "tableLayoutPanel3";
			this.tableLayoutPanel3.RowCount = 1;
			this.tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel3.Size = new Size(1097, 27);
			this.tableLayoutPanel3.TabIndex = 11;
			// durationLabel
			this.durationLabel.Anchor = AnchorStyles.Right;
			this.durationLabel.AutoSize = true;
			this.durationLabel.BackColor = Color.FromArgb(226, 237, 253);
			this.durationLabel.Location = new Point(1067, 2);
			this.durationLabel.Margin = new Padding(4, 2, 4, 5);
			this.durationLabel.Name = "durationLabel";
			this.durationLabel.Size = new Size(26, 20);
			this.durationLabel.TabIndex = 1;
			this.durationLabel.Text = "0s";
			this.nonTranslableControlsComponent1.SetTranslatable(this.durationLabel, TranslatableState.NotTranslatable);
			this.durationLabel.Click += this.label1_Click;
			// notesTextBox
			this.notesTextBox.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.notesTextBox.BackColor = Color.White;
			this.notesTextBox.BorderStyle = BorderStyle.None;
			this.notesTextBox.Location = new Point(9, 4);
			this.notesTextBox.Margin = new Padding(9, 0, 0, 0);
			this.notesTextBox.Name = "notesTextBox";
			this.notesTextBox.ReadOnly = true;
			this.notesTextBox.Size = new Size(977, 19);
			this.notesTextBox.TabIndex = 3;
			// epLabel
			this.epLabel.Anchor = AnchorStyles.Right;
			this.epLabel.AutoSize = true;
			this.epLabel.BackColor = Color.FromArgb(221, 208, 221);
			this.epLabel.Location = new Point(990, 2);
			this.epLabel.Margin = new Padding(4, 2, 0, 5);
			this.epLabel.Name = "epLabel";
			this.epLabel.Size = new Size(73, 20);
			this.epLabel.TabIndex = 1;
			this.epLabel.Text = "Endpoint";
			this.epLabel.Visible = false;
			this.epLabel.Click += this.label1_Click;
			// panel1
			this.panel1.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.panel1.Controls.Add(this.line1Label);
			this.panel1.Controls.Add(this.dirPictureBox);
			this.panel1.Controls.Add(this.line2Label);
			this.panel1.Location = new Point(70, 7);
			this.panel1.Margin = new Padding(0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(1022, 63);
			this.panel1.TabIndex = 12;
			// actionsTableLayoutPanel
			this.actionsTableLayoutPanel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.actionsTableLayoutPanel.AutoSize = true;
			this.actionsTableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.actionsTableLayoutPanel.Location = new Point(1167, 5);
			this.actionsTableLayoutPanel.Margin = new Padding(0, 5, 0, 0);
			this.actionsTableLayoutPanel.Name = "actionsTableLayoutPanel";
			this.actionsTableLayoutPanel.Size = new Size(0, 0);
			this.actionsTableLayoutPanel.TabIndex = 13;
			this.actionsTableLayoutPanel.WrapContents = false;
			// CallPreviewControlFragment2
			this.AutoScaleDimensions = new SizeF(9F, 20F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.White;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Margin = new Padding(0);
			this.Name = "CallPreviewControlFragment2";
			this.Size = new Size(1167, 105);
			this.Load += this.CallPreviewControlFragment2_Load;
			((ISupportInitialize)this.avatarPictureBox).EndInit();
			((ISupportInitialize)this.dirPictureBox).EndInit();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.tableLayoutPanel3.ResumeLayout(false);
			this.tableLayoutPanel3.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
