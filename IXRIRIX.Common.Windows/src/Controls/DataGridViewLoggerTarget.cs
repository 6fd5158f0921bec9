using System.Text;
using System.Windows.Forms;
using IXRIRIX.Common.Logging;

namespace IXRIRIX.Common.Windows.Controls
{
    // Shows log entries (and data log entries) up to CurrentLevel as rows of a grid: time, level, thread, message.
    public class DataGridViewLoggerTarget : ILoggerTarget, IDataLoggerTarget
    {
        private readonly DataGridView _grid;

        public DataGridViewLoggerTarget(DataGridView grid)
        {
            _grid = grid;
            if (_grid.Columns.Count == 0)
            {
                foreach (var name in new[] { "Time", "Level", "Thread", "Message" })
                {
                    _grid.Columns.Add(name, name);
                }

                _grid.Columns[3].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
        }

        public LogLevel CurrentLevel { get; set; } = LogLevel.Info;

        public bool AutoScroll { get; set; }

        public void ProcessLogEntry(LogEntry e)
        {
            if (e.Level <= CurrentLevel)
            {
                AddRow(e.When.ToString("HH:mm:ss.fff"), e.Level.ToString(), e.ThreadId.ToString(), e.Message);
            }
        }

        public void ProcessDataLogEntry(DataLogEntry e)
        {
            if (CurrentLevel >= LogLevel.Trace)
            {
                AddRow(e.DateTime.ToString("HH:mm:ss.fff"), e.Direction.ToString(), e.Tag, (e.Encoding ?? Encoding.UTF8).GetString(e.Buffer ?? new byte[0]));
            }
        }

        public void Clear() => Run(() => _grid.Rows.Clear());

        public void Flush()
        {
        }

        private void AddRow(params string[] cells)
        {
            Run(() =>
            {
                var index = _grid.Rows.Add(cells);
                if (AutoScroll)
                {
                    _grid.FirstDisplayedScrollingRowIndex = index;
                }
            });
        }

        private void Run(MethodInvoker action)
        {
            if (_grid.IsDisposed)
            {
                return;
            }

            if (_grid.InvokeRequired)
            {
                _grid.BeginInvoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
