/*
 * A titled, iconed group of configuration menu entries whose items are held in a collection kept
 * in ascending order of each item's Ordinal. Title is paired with TranslatedTitle through the
 * Translatable attribute, and the constructor calls Translate only after every property and item
 * is in place. IsExpanded is the only state meant to change after construction, and it raises
 * change notification through SetField.
 */
namespace IXRIRIX.Presentation.ViewModels
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using IXRIRIX.Common.Graphics;
    using IXRIRIX.Common.Misc;
    using IXRIRIX.Common.Presentation;

    public class ConfigGroupMenuItemViewModel : TranslatableViewModel
    {
        private string _title;
        private string _translatedTitle;
        /// <summary>
        /// Starts true, so a new group is shown expanded until IsExpanded is set to false.
        /// </summary>
        private bool _isExpanded = true;

        public ConfigGroupMenuItemViewModel(string id, string title, RawImage icon, IEnumerable<ConfigMenuItemViewModel> items)
        {
            this.Id = id;
            this.Title = title;
            this.Icon = icon;
            // Sorting is keyed by the Ordinal property name, so an item's position follows its
            // Ordinal value, lowest first.
            this.Items = new SortedObservableCollectionEx<ConfigMenuItemViewModel>(nameof(ConfigMenuItemViewModel.Ordinal), ListSortDirection.Ascending);
            ((ObservableCollectionEx<ConfigMenuItemViewModel>)this.Items).AddRange(items);
            this.Translate();
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { this.SetField(ref _isExpanded, value); }
        }

        public string TranslatedTitle
        {
            get { return _translatedTitle; }
            private set { this.SetField(ref _translatedTitle, value); }
        }

        [Translatable(nameof(TranslatedTitle))]
        public string Title
        {
            get { return _title; }
            private set { this.SetField(ref _title, value); }
        }

        public RawImage Icon { get; }

        public SortedObservableCollectionEx<ConfigMenuItemViewModel> Items { get; }
    }
}
