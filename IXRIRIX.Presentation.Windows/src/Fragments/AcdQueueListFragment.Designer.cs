using System.Windows.Forms;
using IXRIRIX.Common.Windows.Controls;

namespace IXRIRIX.Presentation.Windows.Fragments
{
    partial class AcdQueueListFragment
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.dataGridView1 = new DataGridViewEx();
            this.joinColumn = new DataGridViewCheckBoxColumn();
            this.Column1 = new DataGridViewTextBoxColumn();
            this.Column2 = new DataGridViewTextBoxColumn();
            this.callsInQueueColumn = new DataGridViewTextBoxColumn();
            this.totalAgentsColumn = new DataGridViewTextBoxColumn();
            this.avAgentsColumn = new DataGridViewTextBoxColumn();
            this.waitTimeColumn = new DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView1.BackgroundColor = System.Drawing.Color.White;
            this.dataGridView1.BorderStyle = BorderStyle.None;
            this.dataGridView1.ColumnHeadersHeight = 35;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
            this.joinColumn,
            this.Column1,
            this.Column2,
            this.callsInQueueColumn,
            this.totalAgentsColumn,
            this.avAgentsColumn,
            this.waitTimeColumn});
            this.dataGridView1.Location = new System.Drawing.Point(0, 0);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowHeadersWidth = 25;
            this.dataGridView1.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridView1.SelectionEnabled = true;
            this.dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.Size = new System.Drawing.Size(536, 110);
            this.dataGridView1.TabIndex = 1;
            this.dataGridView1.RowCountChanged += new System.EventHandler(this.dataGridView1_RowCountChanged);
            this.dataGridView1.CellContentClick += new DataGridViewCellEventHandler(this.dataGridView1_CellContentClick);
            this.dataGridView1.SizeChanged += new System.EventHandler(this.dataGridView1_SizeChanged);
            // 
            // joinColumn
            // 
            this.joinColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.joinColumn.DataPropertyName = "HasJoined";
            this.joinColumn.Frozen = true;
            this.joinColumn.HeaderText = "Join";
            this.joinColumn.Name = "joinColumn";
            this.joinColumn.ReadOnly = true;
            this.joinColumn.Resizable = DataGridViewTriState.False;
            this.joinColumn.Width = 32;
            // 
            // Column1
            // 
            this.Column1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.Column1.DataPropertyName = "Name";
            this.Column1.HeaderText = "Name";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // Column2
            // 
            this.Column2.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.Column2.DataPropertyName = "Tel";
            this.Column2.HeaderText = "Telephone";
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.Column2.Width = 64;
            // 
            // callsInQueueColumn
            // 
            this.callsInQueueColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.callsInQueueColumn.DataPropertyName = "CallsInQueue";
            this.callsInQueueColumn.HeaderText = "Calls in queue";
            this.callsInQueueColumn.Name = "callsInQueueColumn";
            this.callsInQueueColumn.ReadOnly = true;
            this.callsInQueueColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.callsInQueueColumn.Width = 71;
            // 
            // totalAgentsColumn
            // 
            this.totalAgentsColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.totalAgentsColumn.DataPropertyName = "AgentsStaffed";
            this.totalAgentsColumn.HeaderText = "Total agents";
            this.totalAgentsColumn.Name = "totalAgentsColumn";
            this.totalAgentsColumn.ReadOnly = true;
            this.totalAgentsColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.totalAgentsColumn.Width = 65;
            // 
            // avAgentsColumn
            // 
            this.avAgentsColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.avAgentsColumn.DataPropertyName = "AgentsStaffedIdle";
            this.avAgentsColumn.HeaderText = "Available agents";
            this.avAgentsColumn.Name = "avAgentsColumn";
            this.avAgentsColumn.ReadOnly = true;
            this.avAgentsColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.avAgentsColumn.Width = 82;
            // 
            // waitTimeColumn
            // 
            this.waitTimeColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.waitTimeColumn.DataPropertyName = "TranslatedWaitTime";
            this.waitTimeColumn.HeaderText = "Wait time";
            this.waitTimeColumn.Name = "waitTimeColumn";
            this.waitTimeColumn.ReadOnly = true;
            this.waitTimeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.waitTimeColumn.Width = 51;
            // 
            // AcdQueueListFragment
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView1);
            this.Name = "AcdQueueListFragment";
            this.Size = new System.Drawing.Size(536, 236);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }

        private DataGridViewEx dataGridView1;
        private DataGridViewCheckBoxColumn joinColumn;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewTextBoxColumn Column2;
        private DataGridViewTextBoxColumn callsInQueueColumn;
        private DataGridViewTextBoxColumn totalAgentsColumn;
        private DataGridViewTextBoxColumn avAgentsColumn;
        private DataGridViewTextBoxColumn waitTimeColumn;
    }
}
