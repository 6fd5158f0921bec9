using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IXRIRIX.AddinHost;
using IXRIRIX.AddinHost.Models;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Logging;
using IXRIRIX.Domain.Models;

namespace CrmAddin.Common.Events
{
	/// <summary>
	/// Serialises add-in host events onto one background thread and raises typed events from there,
	/// so handlers never run concurrently.
	/// </summary>
	public class AddinHostEventHandler
	{
		#region Events

		/// <summary>
		/// Raised when the UCA Hookstate changes.
		/// </summary>
		public event EventHandler<HookState> HookstateChanged;
		/// <summary>
		/// Raised when the user's agent state is changed (while logged into UCA).
		/// </summary>
		public event EventHandler<AvailabilityPair> AvailabilityChanged;
		/// <summary>
		/// Raised when the user's Dnd state is changed (while logged into UCA).
		/// </summary>
		public event EventHandler<bool> DndChanged;
		/// <summary>
		/// Raised when a model is announced to be unloaded.
		/// </summary>
		public event EventHandler Unloading;
		/// <summary>
		/// Raised when an unknown event is dispatched.
		/// </summary>
		public event EventHandler<EventModel> OtherEvent;
		/// <summary>
		/// Raised when a call model reports a change.
		/// </summary>
		public event EventHandler<MergedCallModel> CallChanged;
		/// <summary>
		/// Raised when a call model indicates that it was completed or deleted.
		/// </summary>
		public event EventHandler<MergedCallModel> CallRemoved;

		#endregion

		/// <summary>
		/// The underrlying Addin Host.
		/// </summary>
		private readonly IAddinHost _addinHost;

		/// <summary>
		/// The queue containing events awaiting processing.
		/// </summary>
		private readonly BlockingCollection<AddinHostEventEventArgs> _eventQueue;

		/// <summary>
		/// A cached list of the last mention calls.
		/// </summary>
		private IEnumerable<MergedCallModel> _lastCalls = Enumerable.Empty<MergedCallModel>();

		/// <summary>
		/// With a null host no queue or thread is created; Shutdown and EnqueueAddinHostEvent must
		/// tolerate that.
		/// </summary>
		public AddinHostEventHandler(string name, IAddinHost addinHost)
		{
			_addinHost = addinHost;

			// Only activate self if we're actually given an AddinHost. Some edge cases don't have one,
			// so we need a way to supply an dummy event handler.
			if (_addinHost != null)
			{
				_eventQueue = new BlockingCollection<AddinHostEventEventArgs>();

				// Background thread so it doesn't keep the process alive if Shutdown is never
				// called.
				var eventThread = new Thread(SynchronousEventHandler) {
					IsBackground = true,
					Name = $"{name}EventHandler"
				};

				eventThread.Start();

				_addinHost.Event += EnqueueAddinHostEvent;
			}
		}

		public void Shutdown()
		{
			if (_addinHost == null) { return; }

			_addinHost.Event -= EnqueueAddinHostEvent;
			// Completing the queue lets the worker drain remaining events and then exit.
			_eventQueue.CompleteAdding();
		}

		/// <summary>
		/// Handle events synchronously.
		/// </summary>
		private void SynchronousEventHandler()
		{
			while (!_eventQueue.IsCompleted)
			{
				try
				{
					// Take throws InvalidOperationException once the queue is completed and empty,
					// which ends the loop.
					AddinHostEventEventArgs evt = _eventQueue.Take();

					// Call changes are checked on the payload first; the other events are matched
					// on the event type, and anything unmatched goes to OtherEvent.
					if (evt.Event.Payload is CallsChangedEventModel.CallsChangedModel m)
					{
						ProcessChangedCalls(m.Calls);
					}
					else if (evt.Event is HookStateChangedEventModel s)
					{
						HookstateChanged?.Invoke(this, s.HookState);
					}
					else if (evt.Event is AvailabilityChangedEventModel a)
					{
						AvailabilityChanged?.Invoke(this, a.Payload);
					}
					else if (evt.Event is DndChangedEventModel d)
					{
						DndChanged?.Invoke(this, d.IsDnd);
					}
					else if (evt.Event.EventType == EventType.Unload)
					{
						Unloading?.Invoke(this, EventArgs.Empty);
					}
					else if (OtherEvent != null)
					{
						OtherEvent(this, evt.Event);
					}
				}
				catch (Exception e) when (_eventQueue.IsCompleted && (e is InvalidOperationException || e is OperationCanceledException)) { break; }
				catch (Exception e) { Logger.Exception(e); }
			}
		}

		/// <summary>
		/// Process call list updates.
		/// </summary>
		/// <param name="calls">The calls.</param>
		private void ProcessChangedCalls(MergedCallModel[] calls)
		{
			foreach (MergedCallModel call in calls)
			{
				this.CallChanged?.Invoke(this, call);
			}

			foreach (MergedCallModel call in this._lastCalls.Where(lastCall => !calls.Any(newCalls => newCalls.Id == lastCall.Id)))
			{
				this.CallRemoved?.Invoke(this, call);
			}

			// Replaced after raising events, so the next update is compared against this list.
			this._lastCalls = calls;
		}

		/// <summary>
		/// Add an incoming Addin Host event to the processing queue.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">Event data.</param>
		public void EnqueueAddinHostEvent(object sender, AddinHostEventEventArgs e)
		{
			try
			{
				// A null queue, meaning no host, takes the else path and the event is dropped.
				if (!this._eventQueue?.IsAddingCompleted ?? true)
				{
					this._eventQueue?.Add(e);
				}
				else
				{
					Logger.Debug("Not adding host event, addin is unloading.");
				}
			}
			catch (InvalidOperationException)
			{
				Logger.Debug("Failed to add host event, addin is unloading.");
			}
		}
	}
}
