using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Windows.Extensions;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.Windows.Controls;

namespace IXRIRIX.Presentation.Windows.Fragments
{
    // Searches the address books: a query box, the sources to search and the results found.
    public class AddressBookSearchControlFragment : BaseControl, IAddressBookSearchFragment
    {
        public enum AddressBookSearchControlKind
        {
            Default,
            TrayMenu
        }

        private readonly TextBox _queryTextBox = new TextBox { Dock = DockStyle.Top };
        private readonly ComboBox _sourceComboBox = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList, Visible = false };
        private readonly ListBox _resultsListBox = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false, BorderStyle = BorderStyle.None };
        private readonly Label _statusLabel = new Label { Dock = DockStyle.Bottom, Height = 20 };
        private ObservableCollectionEx<ISearchViewModel> _searchResults;
        private AddressBookSearchSourceViewModel[] _sources;

        public AddressBookSearchControlFragment()
        {
            Controls.Add(_resultsListBox);
            Controls.Add(_statusLabel);
            Controls.Add(_sourceComboBox);
            Controls.Add(_queryTextBox);
            _resultsListBox.Format += (s, e) => e.Value = e.ListItem is PeerHubModelViewModel p
                ? string.Join(" ", new[] { p.Line1, p.DialString }.Where(w => !string.IsNullOrEmpty(w)))
                : ((ISearchViewModel)e.ListItem).TranslatedSourceDescription;
            _queryTextBox.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                    RaiseSearch();
            };
            _sourceComboBox.SelectedIndexChanged += (s, e) => RaiseSearch();
        }

        [DefaultValue(false)]
        public bool IsCompact { get; set; }

        // Sources as tabs (branding) rather than one list; both pick SelectedSourceId.
        [DefaultValue(false)]
        public bool Tabbed { get; set; }

        [DefaultValue(AddressBookSearchControlKind.Default)]
        public AddressBookSearchControlKind Kind { get; set; }

        [DefaultValue(null)]
        public string SelectedRecordTypeId { get; set; }

        public event EventHandler Search;
        public event EventHandler<AddressBookAddContactEventArgs> AddContact;
        public event EventHandler<GenericIdEventArgs> Dedup;
        public event EventHandler<MoreResultsEventArgs> MoreResults;
        public event EventHandler VisiblePeersChanged;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string DedupToken { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SearchQuery
        {
            get => _queryTextBox.Text;
            set => _queryTextBox.Text = value;
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string What { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Where { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AddressBookSearchSourceViewModel[] Sources
        {
            get => _sources;
            set
            {
                _sources = value;
                _sourceComboBox.Items.Clear();
                _sourceComboBox.Items.AddRange(value?.Select(s => (object)s.TranslatedDisplayText).ToArray() ?? new object[0]);
                _sourceComboBox.Visible = value?.Length > 1;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SelectedSourceId
        {
            get => _sourceComboBox.SelectedIndex >= 0 ? _sources[_sourceComboBox.SelectedIndex].Id : null;
            set => _sourceComboBox.SelectedIndex = Array.FindIndex(_sources ?? new AddressBookSearchSourceViewModel[0], f => f.Id == value);
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ObservableCollectionEx<ISearchViewModel> SearchResults
        {
            get => _searchResults;
            set
            {
                if (_searchResults != null)
                    _searchResults.CollectionChanged -= SearchResultsOnCollectionChanged;
                _searchResults = value;
                if (_searchResults != null)
                    _searchResults.CollectionChanged += SearchResultsOnCollectionChanged;
                ShowResults();
            }
        }

        public IEnumerable<PeerHubModelViewModel> VisiblePeers => _resultsListBox.Items.OfType<PeerHubModelViewModel>().ToArray();

        public IHookStateImageProfileProvider HookStateImageProfileProvider => null;
        public IThumbnailImageProfileProvider ThumbnailImageProfileProvider => null;
        public IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider => null;
        public IAvailabilityImageProfileProvider AvailabilityImageProfileProvider => null;
        public IAddinActionImageProfileProvider AddinActionImageProfileProvider => null;
        public IAddinImageProfileProvider AddinImageProfileProvider => null;

        public void RaiseSearch() => Search?.Invoke(this, System.EventArgs.Empty);

        public void Activate() => _queryTextBox.Focus();

        public void Deactivate()
        {
        }

        public void NoMoreResults(SearchNoMoreResultsViewModel vm, bool isEmpty) => _statusLabel.Text = isEmpty ? "No results" : string.Empty;

        public void SearchInProgress(SearchInProgressViewModel vm, bool hasFinished) => _statusLabel.Text = hasFinished ? string.Empty : "Searching...";

        public void SearchCompleted(bool isEmpty) => _statusLabel.Text = isEmpty ? "No results" : string.Empty;

        private void SearchResultsOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) => this.Post(ShowResults);

        private void ShowResults()
        {
            _resultsListBox.BeginUpdate();
            _resultsListBox.Items.Clear();
            _resultsListBox.Items.AddRange(_searchResults?.OrderBy(o => o.SourcePriority).Cast<object>().ToArray() ?? new object[0]);
            _resultsListBox.EndUpdate();
            VisiblePeersChanged?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
