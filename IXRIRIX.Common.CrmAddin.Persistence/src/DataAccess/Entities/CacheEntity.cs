/*
 * Maps one cached address book record to a Records row. The record is serialized to JSON and
 * encrypted into Data, while telephones, emails and the word-split names, places and others are
 * flattened into searchable index strings. FromCacheItem builds a row for storage and
 * TryToAddressBookRecord reverses it, both deriving the key from the row Id, which is stored in
 * plain form for that reason.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SQLite;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Utils;

namespace IXRIRIX.Common.CrmAddin.Persistence.DataAccess.Entities
{
    [TableAttribute(TableName)]
    public class CacheEntity
    {
        public const string TableName = "Records";

        [PrimaryKey]
        public string Id { get; set; }

        public string TelIndex { get; set; }

        public string EmailIndex { get; set; }

        public string PlacesIndex { get; set; }

        public string NamesIndex { get; set; }

        public string OthersIndex { get; set; }

        [NotNull]
        public byte[] Data { get; set; }

        public bool IsOld { get; set; }

        public static string CreateIndex(IEnumerable<string> s)
        {
            // Null and empty values are skipped, then the result is wrapped in separators so every
            // entry sits between semicolons: ["a", "", "b"] gives ;a;b;. When nothing is left it
            // returns null, which no LIKE pattern matches.
            var joinedIndex = string.Join(";", s.WhereIsNotNullOrEmpty());
            if (joinedIndex.IsNullOrEmpty())
            {
                return null;
            }

            return $";{joinedIndex};";
        }

        public static CacheEntity FromCacheItem(CacheItem i)
        {       
            var key = HashUtils.Sha256(i.Id);
            var d = EncryptionUtils.Encrypt(Encoding.UTF8.GetBytes(i.Record.SaveToJson()), key);

            return new CacheEntity()
            {
                Id = i.Id,
                IsOld = i.IsOld,
                TelIndex = CreateIndex(i.Record.TelephonesIndex),
                EmailIndex = CreateIndex(i.Record.EmailsIndex),
                OthersIndex = CreateIndex((i.Record.OthersIndex).ToEnumerableWithNullCheck().SelectMany(s => s.WordsOnly())),
                PlacesIndex = CreateIndex((i.Record.PlacesIndex).ToEnumerableWithNullCheck().SelectMany(s => s.WordsOnly())),
                NamesIndex = CreateIndex((i.Record.NamesIndex).ToEnumerableWithNullCheck().SelectMany(s => s.WordsOnly())),
                Data = d
            };
        }

        public bool TryToAddressBookRecord(ICrmAddin addin, out AddressBookRecord record)
        {
            
            var key = HashUtils.Sha256(Id);
            record = null;
            try
            {
                // Any failure while decrypting or parsing leaves record null and returns false, so
                // callers can drop unreadable rows.
                var recordStr = Encoding.UTF8.GetString(EncryptionUtils.Decrypt(Data, key, null));
                record = AddressBookRecord.LoadFromJson(addin, recordStr);
                return true;
            }
            catch
            {
                //ignored
            }

            return false;
        }
    }
}
