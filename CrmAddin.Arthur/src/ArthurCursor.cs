using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Arthur.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Arthur
{
	// Reads every enabled list of every configured company page by page; the contacts of a company are read after the
	// page that brought the company. Each item carries its company's entity id, which the record ids hold.
	internal class ArthurCursor : ICursor
	{
		private readonly ArthurAddin _addin;
		private readonly int _pageSize;
		private readonly Queue<(string Company, ArthurRecordType Type, string Path)> _lists;
		private int _page = 1;

		public ArthurCursor(ArthurAddin addin, CursorParameters parameters)
		{
			_addin = addin;
			_pageSize = parameters.MaxPageSize > 0 && parameters.MaxPageSize < 100 ? parameters.MaxPageSize : 100;
			_lists = new Queue<(string, ArthurRecordType, string)>(addin.Settings.Companies.SelectMany(c =>
				addin.RecordTypes.OfType<ArthurRecordType>().Where(t => !t.IsChildEntity).Select(t => (c.EntityId, t, t.EntityApiEndPoint))));
		}

		public async Task<CursorOperation[]> MoveNext(CancellationToken cancel)
		{
			var ops = new List<CursorOperation>();
			while (ops.Count == 0 && _lists.Count > 0 && !cancel.IsCancellationRequested)
			{
				var (company, type, path) = _lists.Peek();
				var items = ((JArray)(await _addin.Client.ListAsync(company, path, _page, _pageSize).ConfigureAwait(false))["data"] ?? new JArray()).OfType<JObject>().ToList();
				if (items.Count < _pageSize)
				{
					_lists.Dequeue();
					_page = 1;
				}
				else
				{
					_page++;
				}
				foreach (var item in items)
				{
					item["CompanyEntityId"] = company;
					ops.Add(new CursorOperation(CursorOperationType.Added, type.GetAddressBookRecordFromJson(item)));
					if (type is EntityRecordType)
					{
						foreach (var child in _addin.RecordTypes.OfType<EntityContactRecordType>())
						{
							_lists.Enqueue((company, child, type.EntityApiEndPoint + "/" + item["id"] + "/contacts"));
						}
					}
				}
			}
			return ops.ToArray();
		}
	}
}
