/*
 * Exposes the CSV address book to the host as a paged cursor. A background thread parses the file
 * into a BlockingCollection of operations while MoveNext takes pages from it. The thread first
 * queues a Reset, then one Added record for each run of consecutive rows sharing an id, with an
 * extra phone field for each further row. The file is skipped when it has not changed since the
 * last stored cache time, unless a full start is requested. Read errors are kept and surfaced by
 * MoveNext once nothing more can be taken.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Dias
{
    internal class DiasCursor : ICursor
    {
        // A CSV row takes the form:
        // ImportID;ID;VoorvoegselAchternaam;Naam;AdresStraat;PostcodeCijfers;PlaatsNaam;Plaats;Tel;NaviTel1;NaviTel2;NaviTel3;NaviEmail1;NaviEmail2;Opnamedatum;Serviceafspraak

        internal class DiasRow
        {
            internal string Id { get; set; }
            internal string Name { get; set; }

            internal string Street { get; set; }
            internal string Postcode { get; set; }
            internal string Town { get; set; }
            internal string Phone { get; set; }

            /// <summary>
            /// Fields are split on ';' and trimmed, and columns 0, 3, 4, 5, 6 and 9 are taken.
            /// Column 9 is NaviTel1 in the header layout above. A row with fewer than ten columns
            /// throws IndexOutOfRangeException, which DoCache catches, logs and skips.
            /// </summary>
            internal DiasRow(string row)
            {
                var parts = row.Split(';').Select(v => v.Trim()).ToArray();
                Id = parts[0];
                Name = parts[3];
                Street = parts[4];
                Postcode = parts[5];
                Town = parts[6];
                Phone = parts[9];
            }
        }

        private readonly CursorParameters _parameters;

        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        private readonly DiasAddin _addin;
        private Exception _error;

        private readonly Thread _cacheWriter;

        public DiasCursor(DiasAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;

            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();

            // The thread starts in the constructor, so reading begins as soon as the cursor is
            // created. As a background thread, it does not keep the process alive.
            _cacheWriter = new Thread(DoCache) { IsBackground = true, Name = "DiasCsvReader#" + addin.Id};
            _cacheWriter.Start();
        }

        private void DoCache()
        {
            try
            {
                if (!File.Exists(_addin.Settings.CsvFilePath))
                {
                    Logger.Warning($"No file exists at '{_addin.Settings.CsvFilePath}'.");
                    return;
                }

                // The file's write time is compared with the stored cache time. An unchanged file
                // yields no operations at all, so MoveNext returns an empty page.
                if (!_parameters.StartFromTheBeginning &&
                    File.GetLastWriteTimeUtc(_addin.Settings.CsvFilePath) <= _addin.Settings.LastCacheUtc)
                {
                    Logger.Info($"No changes since last cache at {_addin.Settings.LastCacheUtc}.");
                    return;
                }

                var recordType = _addin.RecordTypes.First();

                var firstIteration = false;
                // Taken before reading starts, so a file written during the read has a later write
                // time and is read again next time.
                var cacheStartUtc = DateTime.UtcNow;
                string currentRecordId = null;
                string currentRecord = null;
                var fields = new List<AddressBookField>();
                var currentNumberOfPhoneFields = 0;
                foreach (var row in File.ReadLines(_addin.Settings.CsvFilePath))
                {
                    // A null canceller, meaning the cursor was disposed, counts as cancellation.
                    if (_canceller?.IsCancellationRequested ?? true)
                    {
                        break;
                    }

                    // The first line read always emits StartFromTheBeginning, so any state from an
                    // earlier cursor is discarded.
                    if (!firstIteration)
                    {
                        // This is to skip the header line. We can only skip the header line after reading the first one, to trigger delta processing logic.
                        firstIteration = true;

                        // We need to always start from the beginning on first iteration, because it could have been from an old cursor
                        _operations.Add(new CursorOperation(CursorOperationType.Reset, null));
                    }
                    else
                    {
                        try
                        {
                            var row2 = new DiasRow(row);
                            if (string.IsNullOrEmpty(row2.Phone))
                            {
                                // skip when no number
                                continue;
                            }

                            // Only rows that follow each other are merged. A later row repeating
                            // an earlier id starts a new record with its own id and phone.
                            if (row2.Id != currentRecordId)
                            {
                                // New address book record
                                if (currentRecord != null)
                                {
                                    _operations.Add(new CursorOperation(CursorOperationType.Added, new AddressBookRecord(recordType, currentRecord, fields.ToArray())));
                                }

                                currentRecordId = row2.Id;
                                // For example, a row with id 42 and phone +3120 gives the record
                                // id "42:+3120".
                                currentRecord = $"{row2.Id}{DiasAddin.IdSeparator[0]}{row2.Phone}";
                                currentNumberOfPhoneFields = 1;
                                fields.Clear();
                                fields.AddRange(new[] {
                                            new AddressBookField(AddressBookFieldDescriptor.CompanyName, row2.Name),
                                            new AddressBookField(AddressBookFieldDescriptor.Street, row2.Street),
                                            new AddressBookField(AddressBookFieldDescriptor.City, row2.Town),
                                            new AddressBookField(AddressBookFieldDescriptor.PostalCode, row2.Postcode),
                                            new AddressBookField(AddressBookFieldDescriptor.Phone, row2.Phone),
                                });
                            }
                            else
                            {
                                if(currentRecord[currentRecord.Length - 1] == DiasAddin.IdSeparator[0])
                                {
                                    currentRecord += row2.Phone;
                                }

                                // Further phones are numbered from 2. The second row for an id
                                // adds a field named after the phone field plus " 2", the third
                                // plus " 3".
                                fields.Add(new AddressBookField(AddressBookFieldDescriptor.Phone.ButWithName($"{AddressBookFieldDescriptor.Phone.Name} {++currentNumberOfPhoneFields}"), row2.Phone));
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Exception(ex);
                        }
                    }
                }

                // The last record is only flushed after the loop, because records are emitted when
                // the next id appears.
                if (currentRecord != null)
                {
                    _operations.Add(new CursorOperation(CursorOperationType.Added, new AddressBookRecord(recordType, currentRecord, fields.ToArray())));
                }

                // The cache time is stored only once the whole file has been read, so a cancelled or
                // failed run leaves the unread records to the next delta run.
                if (firstIteration && !(_canceller?.IsCancellationRequested ?? true))
                {
                    // Save is started here without waiting for it to finish.
                    _addin.Settings.LastCacheUtc = cacheStartUtc;
                    _addin.Settings.Save();
                }
            }
            catch (Exception ex)
            {
                _error = ex;
                Logger.Exception(ex);
            }
            finally
            {
                // Completing the collection in every case lets Take in MoveNext end with
                // InvalidOperationException once drained, instead of blocking forever.
                _operations?.CompleteAdding();
            }
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // A cancelled host token cancels the reader thread as well as the current Take.
            cancel.Register(() =>
            {
                _canceller?.Cancel();
            });

            if (_operations.IsCompleted)
            {
                // A failed read is reported once the queue is drained, so the run does not end as complete.
                return _error != null ? Task.FromException<CursorOperation[]>(_error) : Task.FromResult(Array.Empty<CursorOperation>());
            }

            var result = new List<CursorOperation>();
            // A negative MaxPageSize means 100. Take blocks until an operation arrives, the reader
            // completes or the token is cancelled, so a page can be shorter than the limit.
            while (result.Count < (_parameters.MaxPageSize < 0 ? 100 : _parameters.MaxPageSize)) // on -1, use default size
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                    {
                        break;
                    }
                    result.Add(_operations.Take(cancel));
                }
                catch (Exception ex) when(ex is OperationCanceledException || ex is InvalidOperationException)
                {
                    break;
                }
            }
            // A page that already holds operations is returned first, and the stored error is
            // reported on a later call.
            if (result.Count == 0 && _error != null)
            {
                return Task.FromException<CursorOperation[]>(_error);
            }
            return Task.FromResult(result.ToArray());
        }

        public void Dispose()
        {
            // The fields are nulled so the reader thread's null checks treat the cursor as
            // cancelled.
            _operations?.Dispose();
            _operations = null;
            _canceller?.Dispose();
            _canceller = null;
        }
    }
}
