/*
 * Streams ScholarPack records to the host as pages of Added operations. The constructor starts a
 * background pipeline without awaiting it. First, two student lookups are filled in parallel; then
 * every enabled record type is paged from its endpoint and each record is pushed into a blocking
 * queue. Contact records are emitted once per linked student, enriched from the lookups. MoveNext
 * drains the queue page by page, blocking until items arrive or the queue is completed, and
 * surfaces a stored error instead of an empty page. Cancelling any MoveNext token cancels the
 * shared canceller, which stops the paging loops.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Validation;

namespace CrmAddin.ScholarPack
{
    internal class ScholarPackCursor : ICursor
    {
        private readonly CursorParameters _parameters;
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        private readonly ScholarPackAddin _addin;
        private Exception _error;



        /// <summary>
        /// Maps student uuid to student_id, while the next field maps uuid to the full student
        /// JSON. Each concurrent fill touches only its own dictionary, and the record phase reads
        /// them only after both finish.
        /// </summary>
        Dictionary<string, string> studentIdsList = new Dictionary<string, string>();
        Dictionary<string, JObject> studentsList = new Dictionary<string, JObject>();

        public ScholarPackCursor(ScholarPackAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();
            StartCacheTasks();
        }

        /// <summary>
        /// Async void, started from the constructor. A failure in the lookup phase is stored, but
        /// the record phase still runs, so contacts whose students are missing from the lookups are
        /// skipped.
        /// </summary>
        private async void StartCacheTasks()
        {
            try
            {
                await Task.WhenAll(new List<Task>() {
                    CacheStudentIdsAsync(),
                    CacheStudentsAsync()
                }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Contacts of students not read are skipped, so the run is reported as failed.
                _error = ex;
                Logger.Exception(ex);
            }

            try
            {
                // Calling each CacheRecordTypeAsync here starts every record type's paging at
                // once; the Task.Run below only awaits them.
                var tasks = new List<Task>(_addin.RecordTypes.Select(rt => CacheRecordTypeAsync(rt as ScholarPackRecordType)));
                await Task.Run(async () =>
                {
                    try
                    {
                        await Task.WhenAll(tasks).ConfigureAwait(false);
                        await _addin.Settings.Save().ConfigureAwait(false);
                    }
                    catch (AggregateException aex)
                    {
                        _error = aex;
                        foreach (var ex in aex.Flatten().InnerExceptions)
                        {
                            Logger.Exception(ex);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Keeps the error for MoveNext to report and logs it; the settings are
                        // saved only when every record type finished.
                        _error = ex;
                        Logger.Exception(ex);
                    }
                    finally
                    {
                        // Always marks the queue complete, even on failure, so MoveNext stops
                        // waiting and callers get the kept error, or an empty page, instead of
                        // blocking forever.
                        _operations.CompleteAdding();
                    }
                }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }

        /// <summary>
        /// The page number is incremented before use, so the first request is page 1. The loop
        /// stops on a short page: with a page size of 100 and 250 students, pages of 100, 100 and
        /// 50 take three requests. A missing "data" field counts as an empty page. A repeated uuid
        /// makes Dictionary.Add throw, which fails the lookup phase.
        /// </summary>
        private async Task CacheStudentIdsAsync()
        {
            studentIdsList.Clear();

            int pageNum = 0;
            while (_canceller?.IsCancellationRequested != true)
            {
                var studentsData = (JArray)(await _addin.Client.ListAsync("students/student_id", ++pageNum, ScholarPackSettings.ApiPageSize).ConfigureAwait(false))["data"] ?? new JArray();
                foreach (JObject student in studentsData)
                {
                    studentIdsList.Add((string)student["student_uuid"], (string)student["student_id"]);
                }
                if (studentsData.Count < ScholarPackSettings.ApiPageSize)
                    break;
            }

            Logger.Debug($"Cached {studentIdsList.Count} student Ids.");
        }

        private async Task CacheStudentsAsync()
        {
            studentsList.Clear();

            int pageNum = 0;
            while (_canceller?.IsCancellationRequested != true)
            {
                // Uses a fixed page size of 50 rather than ApiPageSize; the short-page test below
                // uses the same 50.
                var studentsData = (JArray)(await _addin.Client.ListAsync("students", ++pageNum, 50).ConfigureAwait(false))["data"] ?? new JArray();
                foreach (JObject student in studentsData)
                {
                    studentsList.Add((string)student["student_uuid"], student);
                }
                if (studentsData.Count < 50)
                    break;
            }
            Logger.Debug($"Cached {studentsList.Count} students.");
        }

        private async Task CacheRecordTypeAsync(ScholarPackRecordType rt)
        {
            int pageNum = 0;
            while (_canceller?.IsCancellationRequested != true)
            {
                var data = (JArray)(await _addin.Client.ListAsync(rt.EntityApiEndPoint, ++pageNum, ScholarPackSettings.ApiPageSize).ConfigureAwait(false))["data"] ?? new JArray();
                foreach (JObject val in data.Cast<JObject>())
                {
                    // One contact can link several students. The same JObject is updated and
                    // converted once per linked student, so each record carries that student's
                    // urlId. A student missing from the id lookup yields no record for that
                    // pairing.
                    if (rt.Id == "Contact")
                    {
                        foreach (var student in val["students"])
                        {
                            string student_uuid = (string)student["student_uuid"];

                            // Add the student_id to the record, for use in the record's url.
                            if (!studentIdsList.TryGetValue(student_uuid, out string student_id))
                            {
                                Logger.Info($"Cannot find student id in cache");
                                continue; // skip
                            }
                            else
                            {
                                val["urlId"] = student_id;
                            }

                            // Add the same detail to all contacts in the main student notes.
                            if (studentsList.TryGetValue(student_uuid, out JObject fullstudent))
                            {
                                // 1. Build a student summary
                                var student_name = $"{fullstudent["forename"]} {fullstudent["middle_names"]} {fullstudent["surname"]}".Replace("  ", " ").Trim();

                                val["notes"] = "Student: " + student_name + Environment.NewLine;
                            }

                            var rec = rt.GetAddressBookRecordFromJson(val);
                            _operations.Add(new CursorOperation(CursorOperationType.Added, rec));
                        }
                    }
                    else
                    {
                        var rec = rt.GetAddressBookRecordFromJson(val);
                        _operations.Add(new CursorOperation(CursorOperationType.Added, rec));
                    }
                }
                if (data.Count() < ScholarPackSettings.ApiPageSize) break;
            }
        }


        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Listen for cancel events
            cancel.Register(() => _canceller?.Cancel());

            // A completed, empty queue means the run is over: the stored error is returned if
            // there is one, otherwise an empty array.
            if (_operations.IsCompleted)
            {
                // No more operations to return, or the error of a failed load.
                return _error != null ? Task.FromException<CursorOperation[]>(_error) : Task.FromResult(Array.Empty<CursorOperation>());
            }

            var operations = new List<CursorOperation>();

            // Return operations until any maximum page size is reached.
            while (operations.Count < (_parameters.MaxPageSize >= 0 ? _parameters.MaxPageSize : 100))
            {
                try
                {
                    // See if cancelled.
                    if (cancel.IsCancellationRequested) break;

                    // Take the next available operation or wait until one is available or all operations are complete.
                    operations.Add(_operations.Take(cancel));
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
                {
                    // Stop waiting for more operations.
                    break;
                }
            }

            // Return the list of operations; a failed load must not end as an empty page.
            if (operations.Count == 0 && _error != null) return Task.FromException<CursorOperation[]>(_error);
            return Task.FromResult(operations.ToArray());
        }

        public void Dispose()
        {
            // Fields are set to null after disposal so a repeated Dispose does nothing.
            _operations?.Dispose();
            _operations = null;
            _canceller?.Dispose();
            _canceller = null;
        }
    }
}
