/*
 * Pages through the personal and group directories, plus the enterprise directory in Enterprise
 * mode, turning each batch into Added operations. Each MoveNext fetches one page of up to 1000
 * entries from every directory not yet finished and advances that directory's offset by the count
 * returned. A directory is finished once a page reports zero records. An AsyncLock serializes
 * calls so the offsets and flags are never updated concurrently. In CTI mode one client is opened
 * on the first call and kept until the final call or Dispose; otherwise the add-in's HTTP client
 * is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Device.Xsi.Client;
using Device.Xsi.Client.Cti;
using Nito.AsyncEx;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.XsiContacts
{
#pragma warning disable 0436
    public class XsiContactsCursor : ICursor, IDisposable
    {
        private readonly XsiContactsAddin _xsiContactsAddin;
        private readonly CursorParameters _cursorParameters;
        /// <summary>
        /// Start offsets for the next page of each directory, grown by the numberOfRecords of each
        /// page.
        /// </summary>
        private int _personalItemsFetched;
        private int _groupItemsFetched;
        private int _enterpriseItemsFetched;
        /// <summary>
        /// Set once a page reports zero records; the cursor ends when personal and group are set
        /// and enterprise is set or not needed.
        /// </summary>
        private bool _personalFinished;
        private bool _groupFinished;
        private bool _enterpriseFinished;
        /// <summary>
        /// Shared CTI client, opened lazily, used by every page request in CTI mode, and disposed
        /// when the cursor ends or is disposed.
        /// </summary>
        private XsiCtiClient _cti;
        private readonly AsyncLock _lock = new AsyncLock();

        public XsiContactsCursor(XsiContactsAddin xsiContactsAddin, CursorParameters cursorParameters)
        {
            _xsiContactsAddin = xsiContactsAddin;
            _cursorParameters = cursorParameters;
        }

        public async Task<CursorOperation[]> MoveNext(CancellationToken ct)
        {
            using (var release = await _lock.LockAsync())
            {
                // Null signals the end. For example, outside Enterprise mode the enterprise flag
                // is ignored, so once personal and group have each returned an empty page, the
                // next call disposes the client and returns null.
                if (_personalFinished && _groupFinished &&
                    (_enterpriseFinished || _xsiContactsAddin.DirectoryMode != DirectoryMode.Enterprise))
                {
                    _cti?.Dispose();
                    _cti = null;
                    return null;
                }

                // The client is opened once and reused by later calls, and it is stored only if
                // creation succeeded.
                if (_xsiContactsAddin.IsCti && _cti == null)
                {
                    XsiCtiClient cti = null;
                    try
                    {
                        cti = await _xsiContactsAddin.CreateCtiClient();
                        _cti = cti;
                    }
                    catch
                    {
                        cti?.Dispose();
                    }
                }


                var operations = new List<CursorOperation>();
                if (!_personalFinished)
                {
                    // For example, pages reporting 1000 and then 250 records move the offset from
                    // 0 to 1000 to 1250, and a request from 1250 that reports zero finishes the
                    // personal directory.
                    var personal = await Personal(_personalItemsFetched);
                    if (personal.numberOfRecords == 0) _personalFinished = true;

                    operations.AddRange(personal.entry
                        .ToEnumerableWithNullCheck()
                        .Select(s => new CursorOperation(CursorOperationType.Added,
                            XsiContactsAddin.CreateRecordFrom(s, _xsiContactsAddin.PersonalRecordType))));

                    _personalItemsFetched = _personalItemsFetched + personal.numberOfRecords;
                }

                if (!_groupFinished)
                {
                    var group = await Group(_groupItemsFetched);
                    if (group.numberOfRecords == 0) _groupFinished = true;
                    operations.AddRange(group.commonPhoneEntry
                        .ToEnumerableWithNullCheck()
                        .Select(s => new CursorOperation(CursorOperationType.Added,
                            XsiContactsAddin.CreateRecordFrom(s, _xsiContactsAddin.GroupRecordType))));

                    _groupItemsFetched = _groupItemsFetched + group.numberOfRecords;
                }

                // The enterprise directory is read only in Enterprise mode.
                if (_xsiContactsAddin.DirectoryMode == DirectoryMode.Enterprise && !_enterpriseFinished)
                {
                    var enterprise = await Enterprise(_enterpriseItemsFetched);
                    if (enterprise.numberOfRecords == 0) _enterpriseFinished = true;
                    operations.AddRange(enterprise.commonPhoneEntry
                        .ToEnumerableWithNullCheck()
                        .Select(s => new CursorOperation(CursorOperationType.Added,
                            XsiContactsAddin.CreateRecordFrom(s, _xsiContactsAddin.EnterpriseRecordType))));
                    _enterpriseItemsFetched = _enterpriseItemsFetched + enterprise.numberOfRecords;
                }

                // This array may be empty on the call that finishes the last directory, because
                // null comes only on the call after that.
                return operations.ToArray();
            }
        }

        public void Dispose()
        {
            _cti?.Dispose();
        }

        /// <summary>
        /// The add-in's HTTP client is used whenever it exists, otherwise the cursor's CTI client.
        /// The page size is fixed at 1000, and the group and enterprise helpers below choose their
        /// client in the same way.
        /// </summary>
        private Task<Personal> Personal(int offSet)
        {
            return _xsiContactsAddin.HttpClient != null
                ? _xsiContactsAddin.HttpClient.GetPersonalDirectories(offSet, 1000)
                : _cti.GetPersonalDirectories(CancellationToken.None, offSet, 1000);
        }

        private Task<GroupCommon> Group(int offSet)
        {
            return _xsiContactsAddin.HttpClient != null
                ? _xsiContactsAddin.HttpClient.GetGroupCommonDirectories(offSet, 1000)
                : _cti.GetGroupCommonDirectories(CancellationToken.None, offSet, 1000);
        }

        private Task<EnterpriseCommon> Enterprise(int offSet)
        {
            return _xsiContactsAddin.HttpClient != null
                ? _xsiContactsAddin.HttpClient.GetEnterpriseCommonDirectories(offSet, 1000)
                : _cti.GetEnterpriseCommonDirectories(CancellationToken.None, offSet, 1000);
        }
    }
#pragma warning restore 0436
}
