/*
 * Builds three option lists for call popup settings (direction, scope and call types), each with a
 * default selection, and copies their values to and from an EventSettings object. Selecting the
 * Internal scope forces direction to All and disables that list, and any other scope selection
 * enables it again. EventControls exposes all three controls, so a caller can place them or switch
 * them on and off together.
 */
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Common.Events
{
	public class EventsConfigHelper
	{
		public EventsConfigHelper()
		{
			// Direction defaults to None, which EventHelper.DirectionWanted rejects for every
			// call, so no call pops until another direction is chosen.
			this._direction = new OptionList(Enumerable.Empty<string>()) {
				Label = "Call direction",
				ListType = OptionList.OptionListType.SelectionBox
			};

			this._direction.Items.Add(
				new OptionList.ListItem(
					value: "None",
					label: "None",
					selected: true,
					owner: this._direction));

			this._direction.Items.Add(
				new OptionList.ListItem(
					value: "Inbound",
					label: "Inbound",
					selected: false,
					owner: this._direction));

			this._direction.Items.Add(
				new OptionList.ListItem(
					value: "Outbound",
					label: "Outbound",
					selected: false,
					owner: this._direction));

			this._direction.Items.Add(
				new OptionList.ListItem(
					value: "All",
					label: "All",
					selected: false,
					owner: this._direction));

			this._scope = new OptionList(Enumerable.Empty<string>()) {
				Label = "Call scope",
				ListType = OptionList.OptionListType.SelectionBox
			};

			this._scope.Items.Add(
				new OptionList.ListItem(
					value: "All",
					label: "All",
					selected: true,
					owner: this._scope));

			this._scope.Items.Add(
				new OptionList.ListItem(
					value: "Internal",
					label: "Internal",
					selected: false,
					owner: this._scope));

			this._scope.Items.Add(
				new OptionList.ListItem(
					value: "External",
					label: "External",
					selected: false,
					owner: this._scope));

			this._scope.ItemSelectedChanged += (object sender, OptionList.ListItemChangedEventArgs e) =>
			{
				// Deselection events are ignored, so only the newly selected scope decides whether
				// the direction list is locked.
				if (!e.Item.Selected) { return; }

				if ((string)e.Item.Value == "Internal")
				{
					// With Inbound or Outbound chosen, the event filter would reject every
					// Internal call, since those directions match only Incoming or Outgoing; All
					// lets them through.
					this._direction.Value = "All";
					this._direction.Enabled = false;
				}
				else
				{
					this._direction.Enabled = true;
				}
			};

			// A grid allows several call types to be selected at once; Ringing is the default.
			this._callTypes = new OptionList(Enumerable.Empty<string>()) {
				Label = "Calls to pop automatically",
				ListType = OptionList.OptionListType.Grid
			};

			this._callTypes.Items.Add(
				new OptionList.ListItem(
					value: "Ringing",
					label: "Ringing",
					selected: true,
					owner: this._callTypes));

			this._callTypes.Items.Add(
				new OptionList.ListItem(
					value: "Connected",
					label: "Connected",
					selected: false,
					owner: this._callTypes));

			this._callTypes.Items.Add(
				new OptionList.ListItem(
					value: "Completed",
					label: "Completed",
					selected: false,
					owner: this._callTypes));

			this._callTypes.Items.Add(
				new OptionList.ListItem(
					value: "Missed",
					label: "Missed",
					selected: false,
					owner: this._callTypes));
		}

		/// <summary>
		/// Call direction.
		/// </summary>
		private OptionList _direction;

		/// <summary>
		/// Who does the call involve?
		/// </summary>
		private OptionList _scope;

		/// <summary>
		/// Types of calls that should pop automatically.
		/// </summary>
		private OptionList _callTypes;

		public void SaveSettings(EventSettings settings, bool ignoreCallType = false)
		{
			settings.Direction = (string)this._direction.Value;

			settings.Scope = (string)this._scope.Value;

			// When ignoreCallType is true, the stored CallTypes stay untouched; otherwise each
			// selected value is cast with as, so a non-string value becomes null in the array.
			if (!ignoreCallType)
			{
				settings.CallTypes = this._callTypes.SelectedValues.Select(v => v as string).ToArray();
			}
		}

		public void LoadSettings(EventSettings settings)
		{
			this._direction.Value = settings.Direction;
			this._scope.Value = settings.Scope;
			this._callTypes.SelectedValues = settings.CallTypes;
		}

		public bool ControlsEnabled {
			set {
				foreach (BaseControl control in this.EventControls) {
					control.Enabled = value;
				}
			}
		}

		/// <summary>
		/// Builds a new array on each read, in the order direction, scope, call types.
		/// </summary>
		public BaseControl[] EventControls => new List<BaseControl>(new BaseControl[] { _direction, _scope, _callTypes }).ToArray();
	}
}
