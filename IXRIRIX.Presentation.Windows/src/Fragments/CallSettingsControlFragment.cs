/*
 * Loads call settings when the fragment is attached, groups them by translated category and shows
 * them in a virtual-mode tile list; clicking a tile opens that setting in an editor pane beside
 * the list. The tile control pulls its data on demand: VirtualModeInfo reports the groups,
 * VirtualModeCreateControl picks a control type, and VirtualModeUpdateControl binds a group or
 * view model to each control. The open setting lives in the Tag of the editor host, which
 * ShowSetting writes and SaveSetting and the orientation switch read back. Saving raises Save with
 * Starting/Completed callbacks that disable and re-enable the fragment, and may then ask the user
 * to relogin through Action. Below 600 pixels wide the fragment switches to portrait, where only
 * one of the two panes is visible at a time.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Windows.Extensions;
using IXRIRIX.Common.Windows.Utils;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.Windows.Controls;
using Scheduler = IXRIRIX.Common.Misc.Scheduler;

namespace IXRIRIX.Presentation.Windows.Fragments
{
    /// <summary>
    /// Lists the configurable call settings grouped by category and edits one at a time in a side
    /// pane.
    /// </summary>
    [BrandableProperty("Font", "GeneralFont", Ordinal = 0)]
    [BrandableField("Font", "GeneralHeadingFont", new [] {"captionLabel"}, Ordinal = 1)]
    [BrandableField("ForeColor", "GeneralHeadingForeColor", new [] {"captionLabel"}, Ordinal = 1)]
    public class CallSettingsControlFragment : BaseControl, IProfileSettingsFragment
    {
        // Starts false, so a first resize to a width of 600 or more changes nothing and does not
        // call ShowSetting.
        private bool _isPortrait;

        // Created during field initialization, before the constructor body runs, from whatever
        // context is current at that point; it runs the delayed reorganize actions.
        private readonly Scheduler _scheduler = Scheduler.FromCurrentContext();
        // Starts as an empty array rather than null, so VirtualModeInfo reports zero groups until
        // the first PopulateItems.
        private GroupState<ProfileSettingViewModel>[] _groupedViewModels = new GroupState<ProfileSettingViewModel>[0];
        // Starts as an empty collection, so PopulateItems before any assignment shows the empty
        // message, and the first ProfileSettings assignment unsubscribes from it harmlessly.
        private ObservableCollectionEx<ProfileSettingViewModel> _profileSettings = new ObservableCollectionEx<ProfileSettingViewModel>();
        private const int PortraitWidth = 600;

        public CallSettingsControlFragment()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the captionLabel field named in the class's
            // branding attributes already exists.
            this.ApplyBranding();
        }

        protected override void InnerDispose()
        {
            // The scheduler is disposed after the base cleanup, so pending reorganize actions are
            // dropped with it.
            base.InnerDispose();
            _scheduler.Dispose();
        }

        public override void Attached()
        {
            base.Attached();
            // Each call to Attached raises a new fetch, which shows the loading page again until
            // Completed repopulates the list.
            RaiseFetchSettings();
        }

        private void tileControl1_VirtualModeCreateControl(object sender, IXRIRIX.Common.Windows.Controls.TileControl.VirtualModeControlEventArgs e)
        {
            // VirtualModeUpdateControl casts using the same IsGroupHeader flag, so the two
            // handlers must agree on which type goes with which case.
            e.ControlType = e.IsGroupHeader ? typeof(CallSettingItemGroupHeaderControl) : typeof(CallSettingItemControl);
        }

        private void tileControl1_VirtualModeInfo(object sender, IXRIRIX.Common.Windows.Controls.TileControl.VirtualModeInfoEventArgs e)
        {
            // Collapsed groups report zero item controls, so only their 40-pixel header is laid
            // out.
            e.Groups = _groupedViewModels.Select(s => new IXRIRIX.Common.Windows.Controls.TileControl.GroupInfo
                        {
                            Tag = s,
                            ControlCount = s.IsExpanded ? s.Count : 0,
                            Size = CallSettingItemControl.SizeInTileControl,
                            GroupHeaderHeight = 40,
                        }).ToArray();
        }

        private void tileControl1_VirtualModeUpdateControl(object sender, IXRIRIX.Common.Windows.Controls.TileControl.VirtualModeControlEventArgs e)
        {
            // GroupTag is the GroupState set as Tag in VirtualModeInfo.
            var group = ((GroupState<ProfileSettingViewModel>)e.GroupTag);

            if (e.IsGroupHeader)
            {
                var groupHeader = ((CallSettingItemGroupHeaderControl)e.Control);
                groupHeader.Text = group.Title;
                groupHeader.Tag = group;
            }
            else
            {
                var item = ((CallSettingItemControl)e.Control);
                // e.Index is the position within the group, not within the whole list.
                var vm = group[e.Index];
                // ViewModel drives what the tile displays, and Tag is what the click handler reads
                // when the tile is clicked.
                item.ViewModel = vm;
                item.Tag = vm;
            }
        }

        public ObservableCollectionEx<ProfileSettingViewModel> ProfileSettings
        {
            // The value must be non-null because it is subscribed to immediately. Assigning does
            // not regroup by itself; the tiles change on the next ListChanged or fetch completion.
            set 
            {
                // Detaches from the previous collection so its changes no longer repopulate this
                // view.
                if (_profileSettings != null)
                {
                    _profileSettings.ItemPropertyChanged -= ProfileSettingsOnItemPropertyChanged;
                    _profileSettings.ListChanged -= ProfileSettingsOnListChanged;
                }

                _profileSettings = value;
                _profileSettings.ItemPropertyChanged += ProfileSettingsOnItemPropertyChanged;
                _profileSettings.ListChanged += ProfileSettingsOnListChanged;
            }
        }

        private void ProfileSettingsOnListChanged(object sender, ListChangedEventArgs e)
        {
            // Any list change, whether an add, a remove or a reset, rebuilds every group from
            // scratch and reorganizes the tiles.
            PopulateItems();
        }

        private void ProfileSettingsOnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Item edits do not regroup; the tiles are only reorganized, one second after the
            // change.
            _scheduler.ScheduleAction(TimeSpan.FromMilliseconds(1000), () =>
                {
                    tileControl1.ReorganizeControls(false);
                });
        }

        public event EventHandler<FetchProfileSettingsAsyncEventArgs> FetchSettings;
        public void RaiseFetchSettings()
        {
            // Starting switches to the loading page and returns an already completed task.
            // Completed always repopulates, even after an error, so whatever settings are present
            // at that point are shown.
            FetchSettings.Raise(this, new FetchProfileSettingsAsyncEventArgs
                {
                    Starting = () =>
                        {
                            tablessControl1.SelectedTab = loadingTabPage;
                            
                            return Task.FromResult(true);
                        },
                    Completed = exception =>
                        {
                            if (exception != null)
                            {
                                // The error display is not awaited, so PopulateItems runs straight
                                // after it.
                                exception.ShowExceptionAsync("Error");
                            }

                            PopulateItems();
                        }
                });
        }

        private void PopulateItems()
        {
            // An empty list reuses the loading page to show the empty message instead of an empty
            // tile view.
            if (_profileSettings.Any() == false)
            {
                // This text replaces the "Loading..." text, and nothing in the fragment sets it
                // back, so later fetches show it on the loading page.
                loadingLabel.Text = "No services to configure";
                tablessControl1.SelectedTab = loadingTabPage;
            }
            else
            {
                tablessControl1.SelectedTab = callSettingsTabPage;
            }

            // Groups by translated category, newest-sorting key first (descending), each group's
            // items ordered by translated description; the untranslated Category of the group's
            // first item becomes the group id. An empty collection yields an empty array, so the
            // tile control shows nothing.
            _groupedViewModels = _profileSettings.GroupBy(g => g.TranslatedCategory).OrderByDescending(o => o.Key).Select(s => new GroupState<ProfileSettingViewModel>(s.First().Category, s.Key, s.OrderBy(o => o.TranslatedDescription))).ToArray();
            tileControl1.ReorganizeControls(false);
        }

        private void tileControl1_VirtualModeControlCreated(object sender, IXRIRIX.Common.Windows.Controls.TileControl.VirtualModeControlEventArgs e)
        {
            // Only item tiles get a click handler; group headers fail this cast and are skipped.
            var itemControl = e.Control as CallSettingItemControl;
            if (itemControl != null)
            {
                brandedControlExGroupComponent1.SetGroupIndex(itemControl, 0);
                itemControl.LeftMouseButtonClick += (o, args) =>
                    {
                        // Reads the view model from Tag at click time, not from a captured
                        // variable, because virtual mode reuses controls and
                        // VirtualModeUpdateControl re-targets Tag.
                        var vm = o.Cast<CallSettingItemControl>().Tag.Cast<ProfileSettingViewModel>();
                        ShowSetting(vm);
                    };
            }
        }

        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);

            // Example: a width of 599 switches to the single-pane portrait layout, 600 and above
            // shows both panes.
            IsPortrait = Width < PortraitWidth;
        }

        private bool IsPortrait
        {
            get
            {
                return _isPortrait;
            }
            set
            {
                // The guard means ShowSetting runs only when the orientation actually flips, not
                // on every resize.
                if (value != _isPortrait)
                {
                    _isPortrait = value;
                    // Re-applies the pane layout for the open setting, or for none, so the
                    // collapsed panes match the new orientation.
                    ShowSetting(callSettingHostControl1.Tag as ProfileSettingViewModel);
                }
            }
        }

        private ProfileSettingViewModel SelectedSetting { get; set; }

        // Opens vm in the editor, or closes the editor for null, and sets which split panes are
        // collapsed for the current orientation. For example, in portrait with a setting open,
        // Panel1Collapsed is true and Panel2Collapsed is false, so only the editor shows; in
        // landscape with a setting open, neither pane is collapsed.
        private void ShowSetting(ProfileSettingViewModel vm, bool save = false)
        {
            // When asked, the current setting is offered for saving before the new one is shown.
            if (save)
            {
                SaveSetting(true);
            }

            // A null view model closes the editor and hides the caption and buttons.
            if (vm == null)
            {
                callSettingHostControl1.Reset();

                // With no setting open, portrait collapses the editor pane so only the list
                // remains.
                splitContainer1.Panel2Collapsed = IsPortrait;
            }
            else
            {
                captionLabel.Text = vm.TranslatedDescription;
                // The editor is rebuilt from the view model's Properties each time a setting is
                // opened.
                callSettingHostControl1.Setup(vm.Properties);

                // In portrait the list pane is hidden so only the editor shows; the editor pane is
                // then forced visible.
                splitContainer1.Panel1Collapsed = IsPortrait;
                splitContainer1.Panel2Collapsed = false;
            }

            // Caption and Save/Discard buttons are visible only while a setting is open.
            controlTableLayoutPanel.Visible = captionLabel.Visible = vm != null;
            // Tag holds the open setting; SaveSetting and the orientation switch read it back from
            // here.
            callSettingHostControl1.Tag = vm;

            SelectedSetting = vm;
        }

        // Raises Save for the setting held in the host's Tag, and does nothing when no setting is
        // open. The save button passes prompt as false, so it saves without asking; only
        // ShowSetting with save set to true asks first.
        private void SaveSetting(bool prompt = false)
        {
            // copy back values to underlying setting
            var vm = (ProfileSettingViewModel)callSettingHostControl1.Tag;

            if (vm == null)
            {
                return;
            }

            if (vm.IsDirty == false)
            {
                ShowSetting(null);
            }

            if (prompt)
            {
                // Answering No leaves the editor open with its pending values and raises nothing.
                if (MessageBox.Show("Save setting?", "Dirty", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }
            }

            // Captured before Save is raised so the relogin prompt depends on the dirty state as
            // it was before saving.
            var isReloginRequired = vm.Setting.Setting is IXRIRIX.Common.Device.ProfileSettings.BroadworksAnywhereProfileSetting && vm.IsDirty;

            // The event args carry the view model, and the handler drives the callbacks: Starting
            // before the save and Completed with the exception, or null on success.
            Save.Raise(this, new ProfileSettingSaveEventArgs(vm)
                {
                    Starting = () =>
                        {
                            // The whole fragment is disabled while saving to block further edits;
                            // it is re-enabled on both success and failure.
                            Enabled = false;
                            return Task.FromResult(true);
                        },
                    Completed = exception =>
                        {
                            Enabled = true;

                            // On failure the editor stays open with the pending values.
                            if (exception != null)
                            {
                                exception.ShowExceptionAsync("Error");
                            }
                            else
                            {
                                // On success the editor closes and the tiles are refreshed to show
                                // the saved values.
                                ShowSetting(null);
                                tileControl1.ReorganizeControls(false);

                                // For example, if the setting checked above was dirty when Save
                                // was raised and the save succeeds, the user is asked, and a Yes
                                // answer raises Action with a relogin request.
                                if (isReloginRequired)
                                {
                                    if (System.Windows.Forms.MessageBox.Show("You should relogin for the changes to take effect. Would you like to do it now?", vm.Description, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                                    {
                                        // With no subscriber, the null-conditional call does
                                        // nothing and the answer is ignored.
                                        Action?.Invoke(this, FragmentActionEventArgs.Relogin());
                                    }
                                }
                            }
                        }
                });
        }

        private void saveButton_Click(object sender, System.EventArgs e)
        {
            SaveSetting();
        }

        // Raised only by SaveSetting, once per save attempt, with the view model being saved.
        public event EventHandler<ProfileSettingSaveEventArgs> Save;

        // In this fragment it is raised only to request a relogin after a successful save.
        public event EventHandler<FragmentActionEventArgs> Action;

        private void discardButton_Click(object sender, System.EventArgs e)
        {
            // Closes the editor without raising Save.
            ShowSetting(null);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private IXRIRIX.Common.Windows.Controls.TileControl tileControl1;
        private CallSettingHostControl callSettingHostControl1;
        private TableLayoutPanel controlTableLayoutPanel;
        private Button saveButton;
        private SplitContainer splitContainer1;
        private Button discardButton;
        private TableLayoutPanel tableLayoutPanel1;
        private Label captionLabel;
        private IXRIRIX.Presentation.Windows.Components.BrandedControlExGroupComponent brandedControlExGroupComponent1;
        private IXRIRIX.Common.Windows.Components.NonTranslableControlsComponent nonTranslableControlsComponent1;
        // Switches between the loading/empty page and the call settings page; PopulateItems and
        // the fetch callbacks pick the visible page.
        private IXRIRIX.Common.Windows.Controls.TablessControl tablessControl1;
        // This page also serves as the empty-list page, with loadingLabel carrying either message.
        private TabPage loadingTabPage;
        private TabPage callSettingsTabPage;
        private Label loadingLabel;

        // Disposing the container also disposes the branding and translation components, because
        // both were created with components as their container.
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // Wires the tile control's four virtual-mode handlers and the Save and Discard clicks. The
        // tabless control starts on its first page, the loading page, and the caption and button
        // bar start hidden to match a closed editor. The list pane is the split container's fixed
        // panel, at least 256 pixels wide, so resizing widens or narrows the editor pane.
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tileControl1 = new IXRIRIX.Common.Windows.Controls.TileControl();
            this.callSettingHostControl1 = new IXRIRIX.Presentation.Windows.Controls.CallSettingHostControl();
            this.controlTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.saveButton = new System.Windows.Forms.Button();
            this.discardButton = new System.Windows.Forms.Button();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.captionLabel = new System.Windows.Forms.Label();
            this.brandedControlExGroupComponent1 = new IXRIRIX.Presentation.Windows.Components.BrandedControlExGroupComponent(this.components);
            this.nonTranslableControlsComponent1 = new IXRIRIX.Common.Windows.Components.NonTranslableControlsComponent(this.components);
            this.loadingLabel = new System.Windows.Forms.Label();
            this.tablessControl1 = new IXRIRIX.Common.Windows.Controls.TablessControl();
            this.loadingTabPage = new System.Windows.Forms.TabPage();
            this.callSettingsTabPage = new System.Windows.Forms.TabPage();
            this.controlTableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tablessControl1.SuspendLayout();
            this.loadingTabPage.SuspendLayout();
            this.callSettingsTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // tileControl1
            // 
            this.tileControl1.ColumnCount = 1;
            this.tileControl1.ControlPadding = new System.Windows.Forms.Padding(0);
            this.tileControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tileControl1.FullWidth = true;
            this.tileControl1.GroupDistance = 1;
            this.tileControl1.GroupHeaderVisible = true;
            this.tileControl1.Location = new System.Drawing.Point(0, 0);
            this.tileControl1.Margin = new System.Windows.Forms.Padding(0);
            this.tileControl1.Name = "tileControl1";
            this.tileControl1.OverflowControls = false;
            this.tileControl1.Size = new System.Drawing.Size(256, 299);
            this.tileControl1.TabIndex = 0;
            this.tileControl1.VirtualModeInfo += new System.EventHandler<IXRIRIX.Common.Windows.Controls.TileControl.VirtualModeInfoEventArgs>(this.tileControl1_VirtualModeInfo);
            this.tileControl1.VirtualModeCreateControl += new System.EventHandler<IXRIRIX.Common.Windows.Controls.TileControl.VirtualModeControlEventArgs>(this.tileControl1_VirtualModeCreateControl);
            this.tileControl1.VirtualModeUpdateControl += new System.EventHandler<IXRIRIX.Common.Windows.Controls.TileControl.VirtualModeControlEventArgs>(this.tileControl1_VirtualModeUpdateControl);
            this.tileControl1.VirtualModeControlCreated += new System.EventHandler<IXRIRIX.Common.Windows.Controls.TileControl.VirtualModeControlEventArgs>(this.tileControl1_VirtualModeControlCreated);
            // 
            // callSettingHostControl1
            // 
            this.callSettingHostControl1.BackColor = System.Drawing.Color.White;
            this.callSettingHostControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.callSettingHostControl1.Location = new System.Drawing.Point(0, 28);
            this.callSettingHostControl1.Margin = new System.Windows.Forms.Padding(0, 15, 0, 0);
            this.callSettingHostControl1.Name = "callSettingHostControl1";
            this.callSettingHostControl1.Size = new System.Drawing.Size(285, 242);
            this.callSettingHostControl1.TabIndex = 1;
            // 
            // controlTableLayoutPanel
            // 
            this.controlTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.controlTableLayoutPanel.AutoSize = true;
            this.controlTableLayoutPanel.BackColor = System.Drawing.Color.White;
            this.controlTableLayoutPanel.ColumnCount = 3;
            this.controlTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.controlTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.controlTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.controlTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.controlTableLayoutPanel.Controls.Add(this.saveButton, 1, 0);
            this.controlTableLayoutPanel.Controls.Add(this.discardButton, 2, 0);
            this.controlTableLayoutPanel.Location = new System.Drawing.Point(0, 270);
            this.controlTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.controlTableLayoutPanel.Name = "controlTableLayoutPanel";
            this.controlTableLayoutPanel.RowCount = 1;
            this.controlTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.controlTableLayoutPanel.Size = new System.Drawing.Size(285, 29);
            this.controlTableLayoutPanel.TabIndex = 0;
            this.controlTableLayoutPanel.Visible = false;
            // 
            // saveButton
            // 
            this.saveButton.Location = new System.Drawing.Point(126, 3);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(75, 23);
            this.saveButton.TabIndex = 0;
            this.saveButton.Text = "Save";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // discardButton
            // 
            this.discardButton.Location = new System.Drawing.Point(207, 3);
            this.discardButton.Name = "discardButton";
            this.discardButton.Size = new System.Drawing.Size(75, 23);
            this.discardButton.TabIndex = 2;
            this.discardButton.Text = "Discard";
            this.discardButton.UseVisualStyleBackColor = true;
            this.discardButton.Click += new System.EventHandler(this.discardButton_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(3, 3);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.tileControl1);
            this.splitContainer1.Panel1MinSize = 256;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanel1);
            this.splitContainer1.Size = new System.Drawing.Size(545, 299);
            this.splitContainer1.SplitterDistance = 256;
            this.splitContainer1.TabIndex = 2;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.White;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.controlTableLayoutPanel, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.callSettingHostControl1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.captionLabel, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(285, 299);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // captionLabel
            // 
            this.captionLabel.AutoSize = true;
            this.captionLabel.Location = new System.Drawing.Point(3, 0);
            this.captionLabel.Name = "captionLabel";
            this.captionLabel.Size = new System.Drawing.Size(27, 13);
            this.captionLabel.TabIndex = 2;
            this.captionLabel.Text = "Title";
            this.nonTranslableControlsComponent1.SetTranslatable(this.captionLabel, IXRIRIX.Common.Windows.TranslatableState.NotTranslatable);
            this.captionLabel.Visible = false;
            // 
            // loadingLabel
            // 
            this.loadingLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.loadingLabel.Location = new System.Drawing.Point(3, 3);
            this.loadingLabel.Name = "loadingLabel";
            this.loadingLabel.Padding = new System.Windows.Forms.Padding(10, 10, 0, 0);
            this.loadingLabel.Size = new System.Drawing.Size(545, 299);
            this.loadingLabel.TabIndex = 2;
            this.loadingLabel.Text = "Loading...";
            this.nonTranslableControlsComponent1.SetTranslatable(this.loadingLabel, IXRIRIX.Common.Windows.TranslatableState.NotSet);
            // 
            // tablessControl1
            // 
            this.tablessControl1.Controls.Add(this.loadingTabPage);
            this.tablessControl1.Controls.Add(this.callSettingsTabPage);
            this.tablessControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tablessControl1.Location = new System.Drawing.Point(0, 0);
            this.tablessControl1.Name = "tablessControl1";
            this.tablessControl1.SelectedIndex = 0;
            this.tablessControl1.Size = new System.Drawing.Size(559, 331);
            this.tablessControl1.TabIndex = 1;
            // 
            // loadingTabPage
            // 
            this.loadingTabPage.Controls.Add(this.loadingLabel);
            this.loadingTabPage.Location = new System.Drawing.Point(4, 22);
            this.loadingTabPage.Name = "loadingTabPage";
            this.loadingTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.loadingTabPage.Size = new System.Drawing.Size(551, 305);
            this.loadingTabPage.TabIndex = 0;
            this.loadingTabPage.Text = "loading";
            this.loadingTabPage.UseVisualStyleBackColor = true;
            // 
            // callSettingsTabPage
            // 
            this.callSettingsTabPage.Controls.Add(this.splitContainer1);
            this.callSettingsTabPage.Location = new System.Drawing.Point(4, 22);
            this.callSettingsTabPage.Name = "callSettingsTabPage";
            this.callSettingsTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.callSettingsTabPage.Size = new System.Drawing.Size(551, 305);
            this.callSettingsTabPage.TabIndex = 1;
            this.callSettingsTabPage.Text = "call settings";
            this.callSettingsTabPage.UseVisualStyleBackColor = true;
            // 
            // CallSettingsControlFragment
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tablessControl1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "CallSettingsControlFragment";
            this.Size = new System.Drawing.Size(559, 331);
            this.controlTableLayoutPanel.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tablessControl1.ResumeLayout(false);
            this.loadingTabPage.ResumeLayout(false);
            this.callSettingsTabPage.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
