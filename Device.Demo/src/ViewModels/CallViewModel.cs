using System;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Presentation;
using WC = IXRIRIX.Common;
using System.Globalization;

namespace Device.Demo.ViewModels
{
    /// <summary>
    /// Exposes one call's details and allowed actions as bindable properties; every setter is
    /// private and goes through SetField, so values change only through Reload or the constructors.
    /// </summary>
    internal class CallViewModel : ViewModel
	{
        #region Private Fields
        private bool _CanSendDigits;

		/// <summary>
		/// The backing value.
		/// </summary>
		private bool _CanDeflect;

		/// <summary>
		/// The backing value.
		/// </summary>
		private bool _CanConference;

		/// <summary>
		/// The backing value.
		/// </summary>
		private bool _CanHold;

		/// <summary>
		/// The backing value.
		/// </summary>
		private bool _CanUnhold;

		/// <summary>
		/// The backing value.
		/// </summary>
		private bool _CanHangup;

		/// <summary>
		/// The backing value.
		/// </summary>
		private bool _CanAnswer;

		/// <summary>
		/// The backing value.
		/// </summary>
		private bool _CanTransferBlind;

		/// <summary>
		/// The backing value.
		/// </summary>
		private bool _CanTransferConsult;

		/// <summary>
		/// The backing value.
		/// </summary>
		private bool _CanTransferCancel;

		/// <summary>
		/// The backing value.
		/// </summary>
		private bool _CanTransferComplete;

        /// <summary>
        /// The backing value.
        /// </summary>
        private string _Start;

        /// <summary>
        /// The backing value.
        /// </summary>
        private string _State;

        /// <summary>
        /// The backing value.
        /// </summary>
        private string _Id;

		/// <summary>
		/// The backing value.
		/// </summary>
		private string _CallerName;

		/// <summary>
		/// The backing value.
		/// </summary>
		private string _CalledName;

		/// <summary>
		/// The backing value.
		/// </summary>
		private string _CallerTel;

		/// <summary>
		/// The backing value.
		/// </summary>
		private string _CalledTel;

        /// <summary>
        /// The backing value.
        /// </summary>
        private string _Dir;

        /// <summary>
        /// The backing value.
        /// </summary>
        private string _Type;

        /// <summary>
        /// The backing value.
        /// </summary>
        private string _DisplayText;
		#endregion Private Fields

		#region Constructors
		/// <summary>
		/// Initializes a new instance of this type.
		/// </summary>
		public CallViewModel()
		{
            // Fills every text property with fixed sample values for use without a real call; Call
            // stays null here.
            DisplayText = "Test";
            // Picks a start time from today up to 19 days ahead, so each sample instance can show
            // a different date.
            Start = DateTime.Now.AddDays(new Random().Next(20)).ToString(CultureInfo.InvariantCulture);
            State = "State";
            Id = "Id";
            CalledName = "CalledName";
            CallerName = "CallerName";
            CalledTel = "CalledTel";
            CallerTel = "CallerTel";
            Dir = "Dir";
            // Type is set only here; Reload never assigns it, so for a real call it stays null.
            Type = "type";
        }

		/// <summary>
		/// Initializes a new instance of this type.
		/// </summary>
		public CallViewModel(Call call)
        {
			// Call must be assigned before Reload, which reads it and locks on its SyncRoot.
			this.Call = call;

			// Fills all properties at once so the view has data before its first binding.
			this.Reload();
		}
		#endregion Constructors

		#region Public Methods
		/// <summary>
		/// Reloads the display.
		/// </summary>
		public void Reload()
        {
			// Holds the call's SyncRoot for the whole refresh so the fields read here come from
			// one consistent state of the call; it assumes Call is non-null, so the parameterless
			// constructor leaves Reload unusable.
			lock (this.Call.SyncRoot)
			{
				// Stays "?" for any direction other than In or Out, so DisplayText still has a
				// marker between the two numbers.
				var arrow = "?";

				if (this.Call.Direction == WC.CallDirection.Incoming)
				{
					arrow = "<-";
				}
				else if (this.Call.Direction == WC.CallDirection.Outgoing)
				{
					arrow = "->";
				}

                // Formatted with the invariant culture, so the text does not change with the
                // user's regional settings; the value is shown in UTC as read.
                Start = this.Call.StartTimeUtc.ToString(CultureInfo.InvariantCulture);
                State = this.Call.CallState.ToString();
                Id = this.Call.HostId;
				// A missing contact shows as "Unknown" instead of throwing; a contact whose
				// DisplayTel is null also falls back to "Unknown".
				CallerTel = this.Call.CallerContact?.DisplayTel ?? "Unknown";
				CalledTel = this.Call.CalledContact?.DisplayTel ?? "Unknown";
                CallerName = this.Call.CallerContact?.DisplayName ?? "Unknown";
                CalledName = this.Call.CalledContact?.DisplayName ?? "Unknown";
                Dir = this.Call.Direction.ToString();
				// Built from the State, CallerTel and CalledTel properties just set above, so
				// those assignments must stay before this line. For an incoming call in state
				// Ringing from 100 to 200 this gives "Ringing: 100 <- 200".
				DisplayText = this.State + ": " + this.CallerTel + " " + arrow + " " + this.CalledTel;
				// Each flag is tested separately with HasFlag, so several actions can be true at
				// once; a call whose Actions has no bits set leaves every Can property false.
				CanAnswer = this.Call.Actions.HasFlag(WC.CallAction.Answer);
				CanHangup = this.Call.Actions.HasFlag(WC.CallAction.Hangup);
				CanHold = this.Call.Actions.HasFlag(WC.CallAction.Hold);
				CanUnhold = this.Call.Actions.HasFlag(WC.CallAction.Unhold);
				CanTransferCancel = this.Call.Actions.HasFlag(WC.CallAction.TransferCancel);
				CanTransferComplete = this.Call.Actions.HasFlag(WC.CallAction.TransferComplete);
				CanTransferConsult = this.Call.Actions.HasFlag(WC.CallAction.TransferConsult);
				CanTransferBlind = this.Call.Actions.HasFlag(WC.CallAction.TransferBlind);
				CanConference = this.Call.Actions.HasFlag(WC.CallAction.Conference);
				CanDeflect = this.Call.Actions.HasFlag(WC.CallAction.Deflect);
				CanSendDigits = this.Call.Actions.HasFlag(WC.CallAction.SendDigits);
			}
		}
		#endregion Public Methods

		#region Public Properties
		/// <summary>
		/// Gets and sets a value.
		/// </summary>
		public bool CanSendDigits
        {
			get => this._CanSendDigits;
			// Private so that only Reload sets the action flags; SetField is used so that bindings
			// are told of changes.
			private set => this.SetField(ref this._CanSendDigits, value);
		}

		/// <summary>
		/// Gets and sets a value.
		/// </summary>
		public bool CanDeflect
        {
			get => this._CanDeflect;
			private set => this.SetField(ref this._CanDeflect, value);
		}

		/// <summary>
		/// Gets and sets a value.
		/// </summary>
		public bool CanConference
        {
			get => this._CanConference;
			private set => this.SetField(ref this._CanConference, value);
		}

		/// <summary>
		/// Gets and sets a value.
		/// </summary>
		public bool CanHold
        {
			get => this._CanHold;
			private set => this.SetField(ref this._CanHold, value);
		}

		/// <summary>
		/// Gets and sets a value.
		/// </summary>
		public bool CanUnhold
        {
			get => this._CanUnhold;
			private set => this.SetField(ref this._CanUnhold, value);
		}

		/// <summary>
		/// Gets and sets a value.
		/// </summary>
		public bool CanHangup
        {
			get => this._CanHangup;
			private set => this.SetField(ref this._CanHangup, value);
		}

		/// <summary>
		/// Gets and sets a value.
		/// </summary>
		public bool CanAnswer
        {
			get => this._CanAnswer;
			private set => this.SetField(ref this._CanAnswer, value);
		}

		/// <summary>
		/// Gets and sets a value.
		/// </summary>
		public bool CanTransferBlind
        {
			get => this._CanTransferBlind;
			private set => this.SetField(ref this._CanTransferBlind, value);
		}

		/// <summary>
		/// Gets and sets a value.
		/// </summary>
		public bool CanTransferConsult
        {
			get => this._CanTransferConsult;
			private set => this.SetField(ref this._CanTransferConsult, value);
		}

		/// <summary>
		/// Gets and sets a value.
		/// </summary>
		public bool CanTransferCancel
        {
			get => this._CanTransferCancel;
			private set => this.SetField(ref this._CanTransferCancel, value);
		}

		/// <summary>
		/// Gets and sets a value.
		/// </summary>
		public bool CanTransferComplete
        {
			get => this._CanTransferComplete;
			private set => this.SetField(ref this._CanTransferComplete, value);
		}

        /// <summary>
        /// Gets and sets a value.
        /// </summary>
        public string Start
        {
            get => this._Start;
            private set => this.SetField(ref this._Start, value);
        }

        /// <summary>
        /// Gets and sets a value.
        /// </summary>
        public string State
        {
            get => this._State;
            private set => this.SetField(ref this._State, value);
        }

        /// <summary>
        /// Gets and sets a value.
        /// </summary>
        public string Id
        {
            get => this._Id;
            private set => this.SetField(ref this._Id, value);
        }

		/// <summary>
		/// Gets and sets a value.
		/// </summary>
		public string CallerName
        {
			get => this._CallerName;
			private set => this.SetField(ref this._CallerName, value);
		}

		/// <summary>
		/// Gets and sets a value.
		/// </summary>
		public string CalledName
        {
			get => this._CalledName;
			private set => this.SetField(ref this._CalledName, value);
		}

		/// <summary>
		/// Gets and sets a value.
		/// </summary>
		public string CallerTel
        {
			get => this._CallerTel;
			private set => this.SetField(ref this._CallerTel, value);
		}

		/// <summary>
		/// Gets and sets a value.
		/// </summary>
		public string CalledTel
        {
			get => this._CalledTel;
			private set => this.SetField(ref this._CalledTel, value);
		}

        /// <summary>
        /// Gets and sets a value.
        /// </summary>
        public string Dir
        {
            get => this._Dir;
            private set => this.SetField(ref this._Dir, value);
        }

        /// <summary>
        /// Gets and sets a value.
        /// </summary>
        public string Type
        {
            get => this._Type;
            private set => this.SetField(ref this._Type, value);
        }

        /// <summary>
        /// Gets the call.
        /// </summary>
        public Call Call { get; private set; }
        
        /// <summary>
        /// Gets and sets a value.
        /// </summary>
        public string DisplayText
        {
            get => this._DisplayText;
            private set => this.SetField(ref this._DisplayText, value);
        }
        #endregion Public Properties
    }
}
