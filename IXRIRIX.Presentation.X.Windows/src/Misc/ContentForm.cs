/*
 * Shows a dialog with one row per configuration control, each built as a WinForms control with an
 * optional label beside it. Margins and sizing rules are scaled for the display. Once layout
 * resumes, a posted callback sets the client height so the window fits the table of rows.
 */
using System;
using System.Windows.Forms;

using MyWebWindow;
using MyWebWindow.Extensions;

using IXRIRIX.Common.Branding;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Windows;
using IXRIRIX.Common.Windows.CrmAddins;
using IXRIRIX.Common.Windows.Extensions;
using IXRIRIX.Common.Windows.Utils;
using IXRIRIX.Common.X;
using IXRIRIX.Common.X.Extensions;

namespace IXRIRIX.Presentation.X.Windows.Misc
{
	[BrandableProperty("Font", "ConfigPaneFont", Ordinal = 0)]
	public partial class ContentForm : Form
	{
		public ContentForm()
		{
			this.InitializeComponent();

			this.ApplyBranding();

			MinimumSize = new System.Drawing.Size(150, 150).ScalingAware();
			MaximumSize = new System.Drawing.Size(600, 9999).ScalingAware();
		}

		public void PopulateConfig(ICrmConfiguration config)
		{
			try
			{
				this.tableLayoutPanelControls.SuspendLayout();

				this.tableLayoutPanelControls.Controls.Clear();
				this.tableLayoutPanelControls.RowStyles.Clear();

				this.tableLayoutPanelControls.RowCount = 0;

				// cs is the scaled 1x1 unit size; its Width and Height multiply the margins and
				// sizing rules below.
				var cs = new System.Drawing.Size(1, 1).ScalingAware();

				foreach (var ctrl in config.Controls)
				{
					var control = WinFormsConfigControls.CreateControl(ctrl, out var ts, out var grow);
					Label label = null;

					if (ctrl.NeedsLabel)
					{
						label = new Label()
						{
							Text = ctrl.Label,
							Enabled = ctrl.Enabled,
							AutoSize = true,
							Margin = new Padding(10 * cs.Width, 4 * cs.Height, 10 * cs.Width, 4 * cs.Height)
						};

						// This uses integer division. A control 60 tall beside a label 20 tall
						// gives 3, which is more than 1 (cs.Height), so the label is anchored
						// top-left and lines up with the control's top. A control 30 tall gives 1,
						// so the label is anchored left only and is centered vertically in its
						// row.
						label.Anchor = control.Height / label.Height > cs.Height ? AnchorStyles.Top | AnchorStyles.Left : AnchorStyles.Left;

						// The label follows later changes to the configuration control's Enabled
						// state.
						ctrl.PropertyChanged += (sender, e) =>
						{
							if (e.PropertyName.Equals("Enabled"))
							{
								label.SmartInvoke(() => label.Enabled = ctrl.Enabled);
							}
						};
					}

					nonTranslableControlsComponent1.SetTranslatable(control, ts);
					// label is still null here when NeedsLabel is false.
					tableLayoutPanelControls.AddRowControls(new RowStyle(SizeType.AutoSize), new Control[] { label, control });

					control.ApplySizingRules(cs.Width, cs.Height, grow);
				}
			}
			finally
			{
				tableLayoutPanelControls.ResumeLayout();
				// The resize is posted so that it runs after the table has laid out its rows and
				// its Height includes them.
				this.Post(h);
			}

			// The new height is the table's top offset plus its height plus the form's bottom
			// padding; the width is left unchanged.
			void h () => ClientSize = new System.Drawing.Size(ClientSize.Width, this.tableLayoutPanelControls.Top + (tableLayoutPanelControls.Height + Padding.Bottom)); 
		}

		private void WindowsCrmContentForm_Load(object sender, System.EventArgs e)
		{
		}
	}
}
