/*
 * Tracks a collection of merged calls and picks out the connected one for listeners. Assigning
 * Calls moves the collection and item-property subscriptions to the new collection and raises
 * CallsChanged. Any collection change, or any item's CallState change, recomputes ConnectedCall,
 * moves the per-call PropertyChanged subscription to it and raises ConnectedCallChanged. Property
 * changes of the connected call are then relayed through ConnectedCallPropertyChanged, with this
 * fragment as sender.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.X.Fragments
{
    public class SimpleCallAwareFragment : BaseFragment, ICallAwareFragment
    {
        private ObservableCollectionEx<MergedCallViewModel> _calls;

        public event EventHandler CallsChanged;

        public event EventHandler ConnectedCallChanged;

        public event PropertyChangedEventHandler ConnectedCallPropertyChanged;
        
        public ObservableCollectionEx<MergedCallViewModel> Calls
        {
            set
            {
                // Handlers are detached from the old collection before the swap, so it no longer
                // drives this fragment. ConnectedCall is not recomputed here; it changes only on
                // the next collection or CallState change.
                if (_calls != null)
                {
                    ((ObservableCollection<MergedCallViewModel>) _calls).CollectionChanged -= CallsOnCollectionChanged;
                    _calls.ItemPropertyChanged -= CallsOnItemPropertyChanged;
                }

                _calls = value;

                if (_calls != null)
                {
                    ((ObservableCollection<MergedCallViewModel>) _calls).CollectionChanged += CallsOnCollectionChanged;
                    _calls.ItemPropertyChanged += CallsOnItemPropertyChanged;
                }

                OnCallsChanged();
            }
        }

        private void CallsOnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MergedCallViewModel.CallState))
            {
                this.UpdateConnectedCall();
            }
        }

        private void UpdateConnectedCall()
        {
            // Unsubscribing before reassigning keeps exactly one subscription, even when the same
            // call is picked again.
            if (this.ConnectedCall != null)
            {
                this.ConnectedCall.PropertyChanged -= this.ConnectedCallOnPropertyChanged;
            }

            // Takes the first call whose state is Connected, or null when none is connected or no
            // collection is set. With two connected calls, the earlier one in the collection wins.
            this.ConnectedCall = _calls?.ToEnumerableWithNullCheck().FirstOrDefault(f => f.CallState == CallState.Connected);
            
            if (this.ConnectedCall != null)
            {
                this.ConnectedCall.PropertyChanged += this.ConnectedCallOnPropertyChanged;
            }

            // Raised on every recompute, even when the connected call did not change.
            this.ConnectedCallChanged.Raise(this);
        }

        private void ConnectedCallOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.ConnectedCallPropertyChanged?.Invoke(this, e);
        }
        
        public MergedCallViewModel ConnectedCall { get; private set; }
        
        private void OnCallsChanged()
        {
            this.CallsChanged.Raise(this);
        }

        private void CallsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The connected call is updated before CallsChanged, so CallsChanged listeners already
            // see the new ConnectedCall.
            this.UpdateConnectedCall();
            this.OnCallsChanged();
        }

        /// <summary>
        /// These image profile providers all return null.
        /// </summary>
        public IThumbnailImageProfileProvider ThumbnailImageProfileProvider => null;
        public IAddinActionImageProfileProvider AddinActionImageProfileProvider => null;
        public IAddinImageProfileProvider AddinImageProfileProvider => null;
        public IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider => null;
        public IHookStateImageProfileProvider HookStateImageProfileProvider => null;
    }
}
