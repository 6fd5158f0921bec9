/*
 * Keeps a short list of recent calls with one entry per telephone number. It is rebuilt from
 * ICallHistoryManager at construction and on every CallHistoryChanged, and the change is then
 * raised again. Rebuilds and reads share the lock on _list, so CallHistory returns a copied
 * snapshot and never a half-built list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.Misc;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain.Managers
{
    public class RecentCallsManager : IRecentCallsManager, ICallHistoryProvider
    {
        private readonly ICallHistoryManager _callHistoryManager;
        /// <summary>
        /// Negating the time comparison orders the list newest first.
        /// </summary>
        private readonly OrderedList<CallHistoryItemModel> _list = new OrderedList<CallHistoryItemModel>(
            Comparer<CallHistoryItemModel>.Create((x, y) => x.StartTimeUtc.CompareTo(y.StartTimeUtc) * -1));

        /// <summary>
        /// At most six entries are kept.
        /// </summary>
        private const int Depth = 6;

        public RecentCallsManager(ICallHistoryManager callHistoryManager)
        {
            _callHistoryManager = callHistoryManager;
            callHistoryManager.CallHistoryChanged += CallHistoryManagerOnCallHistoryChanged;
            OnCallHistoryChanged();
        }

        private void CallHistoryManagerOnCallHistoryChanged(object sender, System.EventArgs e)
        {
            OnCallHistoryChanged();
        }

        private void OnCallHistoryChanged()
        {
            // Sorting before grouping makes each group's First its latest call, and groups keep
            // first-seen order, so the result stays newest first. E.g. A 10:00, B 9:00, A 8:00
            // give A 10:00, B 9:00.
            var newItems = _callHistoryManager.CallHistory.OrderByDescending(o => o.StartTimeUtc).GroupBy(g => g.Tel).Where(w => w.Any()).Select(s => s.First());
            lock (_list)
            {
                _list.Clear();
                _list.AddRange(newItems.Take(Depth));
            }
            // Raised after the lock is released, so handlers that read CallHistory do not run
            // while this thread holds the lock.
            CallHistoryChanged?.Invoke(this, System.EventArgs.Empty);
        }

        public CallHistoryItemModel[] CallHistory
        {
            get
            {
                lock (_list)
                {
                    return _list.ToArray();
                }
            }
        }

        public event EventHandler CallHistoryChanged;
    }
}
