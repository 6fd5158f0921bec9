using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.SmartOffice
{
	/// <summary>
	/// Cursor over cached records; background tasks fill a queue of operations that MoveNext drains
	/// in pages until adding is completed.
	/// </summary>
	class SmartOfficeCursor : ICursor
	{
		private readonly CursorParameters _parameters;
		private BlockingCollection<CursorOperation> _operations;
		private CancellationTokenSource _canceller;
		private readonly SmartOfficeAddin _addin;
		private Exception _cacheError;

		public SmartOfficeCursor( SmartOfficeAddin addin, CursorParameters parameters )
		{
			_addin = addin;
			_parameters = parameters;

			_operations = new BlockingCollection<CursorOperation>();
			_canceller = new CancellationTokenSource();

			bool reset = false;

			// A caller-requested restart clears the last cache time so every record type is listed
			// from the beginning, and restarts the fourteen-day clock.
			if( parameters.StartFromTheBeginning )
			{
				_addin.Settings.LastCacheUtc = DateTime.MinValue;
				_addin.Settings.LastCacheResetUtc = DateTime.UtcNow;
			}
			else if( ( DateTime.UtcNow - _addin.Settings.LastCacheResetUtc ) > TimeSpan.FromDays( 14 ) )
			{
				// after 14 days we want to force a full cache of data - just for safety.
				// This will catch deleted records and possibly other edge cases
				reset = true;

				Logger.Info( $"Resetting cache as no reset since {_addin.Settings.LastCacheResetUtc}" );
			}

			// The RemoveAll goes into the queue before any cache task starts, so the caller drops
			// old records before the full set arrives.
			if( reset )
			{
				_operations.Add( new CursorOperation( CursorOperationType.Reset ) );
				_addin.Settings.LastCacheUtc = default;
				_addin.Settings.LastCacheResetUtc = DateTime.UtcNow;
			}

			StartCacheTasks( _addin.Settings.LastCacheUtc );
		}

		void StartCacheTasks( DateTime modifiedSinceUtc )
		{
			// One task per record type, all started at once; each shares the same modified-since
			// time and the one operation queue.
			var cacheStartUtc = DateTime.UtcNow;
			var tasks = new List<Task>( _addin.RecordTypes.Select( ( rt ) =>
			{
				return CacheRecordTypeAsync( rt as Api.SmartOfficeRecordType, modifiedSinceUtc );
			} ) );

			// Settings are saved only after every record type finished; CompleteAdding runs even
			// on failure, so MoveNext never waits forever and then reports the failure.
			Task.Run( async () =>
			{
				try
				{
					await Task.WhenAll( tasks ).ConfigureAwait( false );

					/// Successful end of iteration - so record the time for the next iteration
					if( false == _canceller?.IsCancellationRequested )
					{
						_addin.Settings.LastCacheUtc = cacheStartUtc;
					}

					await _addin.Settings.Save().ConfigureAwait( false );
				}
				catch( AggregateException ex )
				{
					_cacheError = ex;
					foreach( var x in ex.Flatten().InnerExceptions )
					{
						Logger.Exception( x );
					}
				}
				catch( Exception ex )
				{
					_cacheError = ex;
					Logger.Exception( ex );
				}
				finally
				{
					_operations.CompleteAdding();
				}
			} );
		}

		/// <summary>
		/// Pages through one record type using the server's search id, queuing an operation per
		/// record until a short page or more="false".
		/// </summary>
		private async Task CacheRecordTypeAsync( Api.SmartOfficeRecordType rt, DateTime modifiedSinceUtc )
		{
			int totalRecords = 0;
			string searchId = "";

			var dtStart = DateTime.Now;

			// Stops when cancelled; once Dispose has cleared the canceller the comparison is also
			// not true, so the loop ends.
			while( true != _canceller?.IsCancellationRequested )
			{
				var search = ( await rt.ListAsync( searchId, SmartOfficeSettings.ApiPageSize, modifiedSinceUtc ).ConfigureAwait( false ) ).Element( "search" );

				/// We will be done when this is false - but do a final iteration first,
				/// to ensure we catch modifications
				bool more = ( search.Attribute( "more" )?.Value == "true" );

				if( more )
				{
					searchId = search.Attribute( "searchid" )?.Value;
				}

				// Result elements are named after the record type id, so other child elements of
				// the search are ignored.
				var results = search.Elements( rt.Id );

				foreach( var r in results )
				{
					/// Active timeout checking by verifying CancellationToken?.IsCancellationRequested
					if( _canceller?.IsCancellationRequested != false )
					{
						/// Break out of the XML results - we want to enumerate as
						/// little as possible if cancelling.
						break;
					}

					var abr = rt.GetAddressBookRecordFromXml( r );

					++totalRecords;

					var op = rt.HasModifiedOnField ? GetOperationType( r, modifiedSinceUtc ) : CursorOperationType.Changed;

					/// We must clear any fields which should not be returned in the
					/// non-modified results before we return them to the caller.
					///
					/// Addin.LookupName returns all values as fields in the addressbookrecord
					/// but lookupname only expects the ID - so libraries will usually naively
					/// use all of them, failing to find the record by id.
					if( CursorOperationType.Deleted == op )
					{
						foreach( var f in ( from f in abr.Fields
											where ( FieldType.Text == f.Descriptor.FieldType && null != f.Value )
											select f ) )
						{
							f.Value = null;
						}
					}

					_operations.Add( new CursorOperation( op, abr ) );
				}

				// A page shorter than ApiPageSize is the last one even if more is true; with 100
				// per page, 37 results end the loop.
				if( ( results.Count() < SmartOfficeSettings.ApiPageSize ) || ( false == more ) )
				{
					break;
				}

				// Without a search id the next request would restart from the first page and loop
				// forever.
				if( more && string.IsNullOrEmpty( searchId ) )
				{
					Logger.Warning( $"Invalid paging response - more = true but searchId empty" );
					break;
				}
			}

			Logger.Debug( $"Cache {rt.Id} started at {dtStart}, finished at {DateTime.Now}. {totalRecords} records." );
		}

		/// <summary>
		/// Records created after the modified-since time are reported as Add; others as
		/// AddOrUpdate, since they may already be cached.
		/// </summary>
		private static CursorOperationType GetOperationType( XElement obj, DateTime modifiedSinceUtc )
		{
			if( ( ( obj.Element( "CreatedDateTime" ) != null ) ? Convert.ToDateTime( obj.Element( "CreatedDateTime" ).Value ).ToUniversalTime() : DateTime.MinValue ) > modifiedSinceUtc )
			{
				return CursorOperationType.Added;
			}
			else
			{
				return CursorOperationType.Changed;
			}
		}

		public Task<CursorOperation[]> MoveNext( CancellationToken cancel )
		{
			// When cancellation is called also cancel activity in the background threads
			cancel.Register( () =>
			{
				_canceller?.Cancel();
			} );

			if( _operations.IsCompleted )
			{
				if( null != _cacheError )
				{
					return Task.FromException<CursorOperation[]>( _cacheError );
				}
				return Task.FromResult( Array.Empty<CursorOperation>() );
			}

			List<CursorOperation> results = new List<CursorOperation>();

			// A negative MaxPageSize means the default page of 100 operations.
			while( results.Count < ( ( _parameters.MaxPageSize < 0 ) ? 100 : _parameters.MaxPageSize ) )
			{
				try
				{
					if( cancel.IsCancellationRequested )
						break;

					// This line blocks until new data is available.
					results.Add( _operations.Take( cancel ) );
				}
				catch( Exception ex ) when( ex is OperationCanceledException || ex is InvalidOperationException )
				{
					// Cancellation ends the page early; InvalidOperationException means adding
					// completed and the queue is empty, so the partial page is returned.
					break;
				}
			}

			// A failure that ended the queue while this call waited is reported here.
			if( 0 == results.Count && null != _cacheError )
			{
				return Task.FromException<CursorOperation[]>( _cacheError );
			}

			return Task.FromResult( results.ToArray() );
		}

		#region IDisposable Interface

		public void Dispose()
		{
			_operations?.Dispose();
			_operations = null;

			_canceller?.Dispose();
			_canceller = null;
		}

		#endregion
	}
}
