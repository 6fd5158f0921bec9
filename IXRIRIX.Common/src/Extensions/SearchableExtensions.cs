/*
 * Matches ISearchable items against SearchParameters and pages the results. Check tries the
 * criteria in a fixed priority order: a set Id, phone number or email decides the result by
 * itself, and later criteria are then ignored. Otherwise the name, place and other word lists must
 * each match. Search applies Check to every item and only then applies Offset and Count.
 */
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Localization;

namespace IXRIRIX.Common.Extensions
{
    public static class SearchableExtensions
    {
        public static bool Check<T>(T item, SearchParameters p) where T : ISearchable
        {
            if (!string.IsNullOrEmpty(p.Id))
            {
                return item.Id == p.Id;
            }
            
            // Reached only when Id is empty; a phone number, when present, decides the result
            // alone.
            if (p.TelephoneNumber != null)
            {
                return p.TelephoneNumber.MatchesAny(item.TelephonesIndex);
            }
            
            if (!string.IsNullOrEmpty(p.EmailAddress))
            {
                // This is a case-insensitive substring match, so a partial address such as
                // "smith@" matches any stored email that contains it.
                return item.EmailsIndex.Any(a => a.Contains(p.EmailAddress, System.StringComparison.OrdinalIgnoreCase));
            }

            if (p.Names != null && p.Names.Any())
            {
                // Every requested name must be a case-insensitive prefix of at least one word from
                // the item's names. A single missing name rejects the item, so all lists combine
                // as AND.
                var myNames = item.NamesIndex.SelectMany(s => s.WordsOnly()).ToArray();
                foreach (var n in p.Names)
                {
                    if (!myNames.Any(a => a.StartsWith(n, System.StringComparison.OrdinalIgnoreCase)))
                        return false;
                }
            } 

            if (p.Places != null && p.Places.Any())
            {
                var myPlaces = item.PlacesIndex.SelectMany(s => s.WordsOnly()).ToArray();
                foreach (var n in p.Places)
                {
                    if (!myPlaces.Any(a => a.StartsWith(n, System.StringComparison.OrdinalIgnoreCase)))
                        return false;
                }
            } 

            if (p.Others != null && p.Others.Any())
            {
                var myOthers = item.OthersIndex.SelectMany(s => s.WordsOnly()).ToArray();
                foreach (var n in p.Others)
                {
                    if (!myOthers.Any(a => a.StartsWith(n, System.StringComparison.OrdinalIgnoreCase)))
                        return false;
                }
            } 

            // If no criterion is set, every item matches.
            return true;
        }

        public static bool MatchesAny(this PhoneNumber number, IEnumerable<string> telephones)
        {
            // Each stored number is parsed in the query number's formatting area, so that only the
            // search digits are compared, whatever the stored format.
            return telephones.Any(a => AreaProvider.Default.CreateNumber(a, number.FormattingArea).SearchDigits == number.SearchDigits);
        }

        public static T[] Search<T>(this IEnumerable<T> dataSource, SearchParameters p) where T : ISearchable
        {
            // Filtering runs before Skip and Take, so Offset counts matches only: with Offset 10
            // and Count 5, matches 11 to 15 are returned.
            return dataSource.Where(w => Check(w, p))
                    .Skip(p.Offset)
                    .Take(p.Count)
                    .ToArray()
                ;
        }
    }

}
