/*
 * Lets a user view and edit one call activity. Setting ActivityObject fills the controls, and
 * reading it builds a new object from them. Every change to an input control goes to ValueChanged,
 * which keeps the causes-activity combo box and the two caused-activity check boxes in step. It
 * then rebuilds the object to show its Subject and Description in read-only boxes. Record only
 * sets display text. DoButton closes the form with OK so the values can be read back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using DialogResult = System.Windows.Forms.DialogResult;

namespace CrmAddins.Telleren
{
    public partial class CallActivityForm : Form
    {
        public CallActivityForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Write-only. An AddressBookRecord shows its own ToString and its type name and id in the
        /// title. Any other record shows only its Id. A null value takes the else branch, where
        /// reading value.Id throws.
        /// </summary>
        internal AddinRecord Record
        {
            set
            {
                if (value is AddressBookRecord addressBookRecord)
                {
                    RecordTextBox.Text = value.ToString();
                    Text = $"DoActivityAction for {addressBookRecord.Type.Name} {addressBookRecord.Id}";
                }
                else
                {
                    RecordTextBox.Text = "AddinRecord " + value.Id;
                    Text = $"DoActivityAction for AddinRecord {value.Id}";
                }
            }
        }

        internal CallActivityObject2 ActivityObject
        {
            get
            {
                // A new object is built on every read, so it always matches the controls.
                // CausesActivity parses the combo text ignoring case; if that fails, a ticked
                // Called box wins over Caller, else Unknown. Duration tries TimeSpan first, so
                // "00:01:30" is 90 seconds. A bare "90" also parses as a TimeSpan, giving 90 days,
                // so the seconds fallback runs only when TimeSpan parsing fails. Start reads the
                // picker value as UTC. An indeterminate Answered box counts as false.
                return new CallActivityObject2
                {
                    Called = new ActivityContact
                    {
                        CausedActivity = CalledCausedActivityCheckBox.Checked,
                        Ddi = CalledDdiTextBox.Text,
                        Department = CalledDeptTextBox.Text,
                        DialString = CalledDialStringTextBox.Text,
                        DisplayName = CalledDisplayNameTextBox.Text,
                        DisplayTel = CalledDisplayTelTextBox.Text,
                        Email = CalledEmailTextBox.Text,
                        FirstName = CalledFirstNameTextBox.Text,
                        GroupId = CalledGroupIdTextBox.Text,
                        IsExternal = CalledIsExternalCheckBox.Checked,
                        LastName = CalledLastNameTextBox.Text
                    },
                    Caller = new ActivityContact
                    {
                        CausedActivity = CallerCausedActivityCheckBox.Checked,
                        Ddi = CallerDdiTextBox.Text,
                        LastName = CallerLastNameTextBox.Text,
                        IsExternal = CallerIsExternalCheckBox.Checked,
                        GroupId = CallerGroupIdTextBox.Text,
                        Department = CallerDeptTextBox.Text,
                        DialString = CallerDialStringTextBox.Text,
                        DisplayName = CallerDisplayNameTextBox.Text,
                        DisplayTel = CallerDisplayTelTextBox.Text,
                        Email = CallerEmailTextBox.Text,
                        FirstName = CallerFirstNameTextBox.Text
                    },
                    CallId = CallIdTextBox.Text,
                    CausesActivity = Enum.TryParse(CausesActivityComboBox.Text, true, out CausesActivityContact res) ?
                        res :
                        CalledCausedActivityCheckBox.Checked ?
                            CausesActivityContact.Called :
                            CallerCausedActivityCheckBox.Checked ?
                                CausesActivityContact.Caller :
                                CausesActivityContact.Unknown,
                Completed = CompletedCheckBox.Checked,
                    Duration = TimeSpan.TryParse(DurationTextBox.Text, out TimeSpan ts) ?
                        ts :
                        long.TryParse(DurationTextBox.Text, out long i) ?
                            TimeSpan.FromSeconds(i) :
                            TimeSpan.Zero,
                Start = new DateTimeOffset(StartDateTimePicker.Value, TimeSpan.Zero).UtcDateTime,
                    Direction = Enum.TryParse(DirectionComboBox.Text, true, out CallDirection cd) ? cd : CallDirection.Unknown,
                    CustomData = new Dictionary<string, string> { { "ExtraData", ExtraDataTextBox.Text } },
                    Answered = AnsweredCheckBox.CheckState != CheckState.Indeterminate && AnsweredCheckBox.Checked
            };
            }
            // Each assignment raises the control's change event, so ValueChanged runs many times
            // while the fields are copied. Setting the Caller box can flip the Called box. Setting
            // the combo text last resets both boxes to match CausesActivity when its name is one
            // of the combo's items.
            set
            {
                CalledCausedActivityCheckBox.Checked = value.Called.CausedActivity;
                CalledDdiTextBox.Text = value.Called.Ddi;
                CalledDeptTextBox.Text = value.Called.Department;
                CalledDialStringTextBox.Text = value.Called.DialString;
                CalledDisplayNameTextBox.Text = value.Called.DisplayName;
                CalledDisplayTelTextBox.Text = value.Called.DisplayTel;
                CalledEmailTextBox.Text = value.Called.Email;
                CalledFirstNameTextBox.Text = value.Called.FirstName;
                CalledGroupIdTextBox.Text = value.Called.GroupId;
                CalledIsExternalCheckBox.Checked = value.Called.IsExternal;
                CalledLastNameTextBox.Text = value.Called.LastName;
                CallerCausedActivityCheckBox.Checked = value.Caller.CausedActivity;
                CallerDdiTextBox.Text = value.Caller.Ddi;
                CallerDeptTextBox.Text = value.Caller.Department;
                CallerDialStringTextBox.Text = value.Caller.DialString;
                CallerDisplayNameTextBox.Text = value.Caller.DisplayName;
                CallerDisplayTelTextBox.Text = value.Caller.DisplayTel;
                CallerEmailTextBox.Text = value.Caller.Email;
                CallerFirstNameTextBox.Text = value.Caller.FirstName;
                CallerGroupIdTextBox.Text = value.Caller.GroupId;
                CallerIsExternalCheckBox.Checked = value.Caller.IsExternal;
                CallerLastNameTextBox.Text = value.Caller.LastName;
                CallIdTextBox.Text = value.CallId;
                CausesActivityComboBox.Text = value.CausesActivity.ToString();
                CompletedCheckBox.Checked = value.Completed;
                // TimeSpan.ToString gives a form like 00:01:30, which the getter's
                // TimeSpan.TryParse reads back to the same value.
                DurationTextBox.Text = value.Duration.ToString();
                // A null CustomData or a missing ExtraData key gives null text, which leaves the
                // box empty.
                ExtraDataTextBox.Text = value.CustomData?.GetValueOrDefault("ExtraData")?.ToString();
                StartDateTimePicker.Value = value.Start;
                DirectionComboBox.Text = value.Direction.ToString();
            }
        }

        /// <summary>
        /// Set while the handler changes other synced controls, so their change events return at
        /// once. This stops the combo box and check boxes from triggering each other in a loop.
        /// </summary>
        private bool _ignore;
        private void ValueChanged(object sender, EventArgs e)
        {
            if (_ignore) { return; }
            if (sender == CausesActivityComboBox)
            {
                _ignore = true;
                // SelectedIndex -1 means the text is not one of the items, so the boxes are left
                // alone. Unlike the getter, this parse is case-sensitive.
                if (CausesActivityComboBox.SelectedIndex != -1 && Enum.TryParse(CausesActivityComboBox.Text, out CausesActivityContact v))
                {
                    CallerCausedActivityCheckBox.Checked = v == CausesActivityContact.Caller;
                    CalledCausedActivityCheckBox.Checked = v == CausesActivityContact.Called;
                }

                _ignore = false;
            }
            // Only the Caller box drives the pair, and the Called box always ends up opposite it.
            // For example, ticking Caller clears Called and sets the combo to Caller. Unticking
            // Caller ticks Called and sets the combo to Called. Changing the Called box directly
            // does not sync anything.
            if (sender == CallerCausedActivityCheckBox)
            {
                _ignore = true;
                CalledCausedActivityCheckBox.Checked = !CallerCausedActivityCheckBox.Checked;
                CausesActivityComboBox.Text = CalledCausedActivityCheckBox.Checked ? CausesActivityContact.Called.ToString() : CallerCausedActivityCheckBox.Checked ? CausesActivityContact.Caller.ToString() : CausesActivityContact.Unknown.ToString();
                _ignore = false;
            }
            // This runs for every change, including the synced ones above, so Subject and
            // Description always reflect the current controls.
            CallActivityObject2 cal = ActivityObject;
            SubjectTextBox.Text = cal.Subject;
            DescriptionTextBox.Text = cal.Description;
        }

        /// <summary>
        /// The DialogResult is set before Close so that a modal ShowDialog returns OK. The designer
        /// makes this the form's AcceptButton, so Enter does the same.
        /// </summary>
        private void DoButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
