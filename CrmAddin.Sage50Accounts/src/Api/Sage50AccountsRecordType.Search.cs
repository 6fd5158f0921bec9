using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Sage50Accounts.Api
{
    internal abstract partial class Sage50AccountsRecordType
    {
        // Reads the ledger table (SalesLedger -> SALES_LEDGER) through the add-in's ODBC DSN; account, names and e-mail
        // narrow the query, a number is matched on the rows read.
        public override Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters) => Task.Run(() =>
        {
            var records = new List<AddressBookRecord>();
            using (var cn = new OdbcConnection(((Sage50AccountsAddin)Addin).Settings.ConnectionString))
            using (var cmd = cn.CreateCommand())
            {
                var where = new List<string>();
                void Add(string condition, params string[] values)
                {
                    where.Add(condition);
                    foreach (var v in values)
                        cmd.Parameters.AddWithValue("p" + cmd.Parameters.Count, v);
                }
                if (!string.IsNullOrEmpty(searchParameters.Id))
                    Add("ACCOUNT_REF = ?", searchParameters.Id.Substring(searchParameters.Id.IndexOf('/') + 1));
                foreach (var name in searchParameters.Names.SelectNonEmptyAndTrim())
                    Add("(NAME LIKE ? OR CONTACT_NAME LIKE ?)", "%" + name + "%", "%" + name + "%");
                if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
                    Add("E_MAIL LIKE ?", "%" + searchParameters.EmailAddress + "%");
                cmd.CommandText = "SELECT * FROM " + Regex.Replace(Id, "(?<=[a-z])(?=[A-Z])", "_").ToUpperInvariant()
                    + (where.Count > 0 ? " WHERE " + string.Join(" AND ", where) : "");
                cn.Open();
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var json = new JObject();
                        for (var i = 0; i < reader.FieldCount; i++)
                            json[reader.GetName(i).ToUpperInvariant()] = reader.IsDBNull(i) ? null : reader.GetValue(i).ToString();
                        records.Add(GetAddressBookRecordFromJson(json));
                    }
                }
            }
            return records.Where(r => searchParameters.TelephoneNumber == null || r.PhoneNumbersMatchSearchParameters(searchParameters));
        });
    }
}
