/*
 * Shows call-center queues in a read-only grid bound to CallCenters and lets the user join a queue
 * by clicking its check box in the join column. That click raises CallCenterAction with a Join
 * request and shows any exception passed back through its Completed callback. Each change in row
 * count schedules a grid height recalculation one second later on the scheduler. Each grid size
 * change then sets the control's own height, so the control follows the number of rows.
 */
using System;
using System.Windows.Forms;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Windows.Extensions;
using IXRIRIX.Common.Windows.Utils;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.Windows.Controls;

namespace IXRIRIX.Presentation.Windows.Fragments
{
    public partial class AcdQueueListFragment : BaseControl, ICallCenterListFragment
    {
        public event EventHandler<CallCenterActionViewModelAsyncEventArgs> CallCenterAction;

        public ObservableCollectionEx<OutgoingNumberViewModel> OutgoingNumbers { get; set; }

        public ObservableCollectionEx<CallCenterViewModel> CallCenters
        {
            // The grid's DataSource is the only storage for this property, so the getter returns
            // whatever the setter last bound.
            get => (ObservableCollectionEx<CallCenterViewModel>)dataGridView1.DataSource;
            set => dataGridView1.DataSource = value;
        }

        /// <summary>
        /// Captured from the context that constructs the control, and disposed in InnerDispose
        /// after the base cleanup.
        /// </summary>
        private readonly Scheduler _scheduler = Scheduler.FromCurrentContext();

        public AcdQueueListFragment()
        {
            InitializeComponent();

            this.ApplyBranding();

            // Only the numeric statistics columns are centred; Name and Telephone keep the default
            // alignment.
            foreach (var column in new[] { callsInQueueColumn, totalAgentsColumn, waitTimeColumn, avAgentsColumn })
            {
                column.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            }
        }

        [BrandableMethod]
        protected void OnBranding([Brandable("AcdStatsColumnsVisibleBoolean")] bool columnsVisible)
        {
            // One branding flag shows or hides all four statistics columns together.
            callsInQueueColumn.Visible = totalAgentsColumn.Visible = avAgentsColumn.Visible = waitTimeColumn.Visible = columnsVisible;
        }

        protected override void InnerDispose()
        {
            base.InnerDispose();

            _scheduler.Dispose();
        }

        protected override void OnHandleCreated(System.EventArgs e)
        {
            base.OnHandleCreated(e);

            // gets the height right on initialization

            dataGridView1_RowCountChanged(this, e);
        }

        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // A RowIndex of -1 is a header click, so only data rows in the join column raise the
            // action.
            if (e.ColumnIndex == joinColumn.Index && e.RowIndex >= 0)
            {
                var div = (CallCenterViewModel)dataGridView1.Rows[e.RowIndex].DataBoundItem;

                CallCenterAction.Raise(this, new CallCenterActionViewModelAsyncEventArgs(IXRIRIX.Common.CallCenterAction.Join, div)
                {
                    Completed = exception =>
                    {
                        // Completed receives null on success, so a message box appears only for a
                        // non-null exception.
                        if (exception != null)
                        {
                            MessageBoxUtils.ShowExceptionAsync(exception);
                        }
                    }
                });
            }
        }

        private void dataGridView1_RowCountChanged(object sender, System.EventArgs e)
        {
            _scheduler.ScheduleAction(TimeSpan.FromMilliseconds(1000), () =>
            {
                dataGridView1.Height = dataGridView1.CalcRecommendedHeight();
            });
        }

        private void dataGridView1_SizeChanged(object sender, System.EventArgs e)
        {
            // The grid sits at (0,0) with a top anchor, so its Bottom equals its height and the
            // control shrinks or grows to fit it.
            Height = dataGridView1.Bottom;
        }
    }
}
