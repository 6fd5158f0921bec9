using System;
using System.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;

namespace IXRIRIX.Domain.Models
{
    // A search typed by the user: a free-text query (a name, number or e-mail address), plus optional what/where terms.
    public class SearchParametersModel
    {
        public SearchParametersModel(string query, string what = null, string where = null)
        {
            Query = query;
            What = what;
            Where = where;
        }

        public string Id { get; } = Guid.NewGuid().ToString("N");
        public string Query { get; set; }
        public string What { get; set; }
        public string Where { get; set; }
        public int Offset { get; set; }
        public int Count { get; set; } = 50;
        public bool WithPictures { get; set; }

        public SearchParameters ToSearchParameters(Area area = null)
        {
            var sp = new SearchParameters { Query = Query, Offset = Offset, Count = Count, WithPictures = WithPictures };
            var q = Query?.Trim() ?? "";
            if (q.Contains("@"))
            {
                sp.EmailAddress = q;
            }
            else if (q.Count(char.IsDigit) >= 3 && q.All(c => char.IsDigit(c) || "+-() ./".IndexOf(c) >= 0))
            {
                sp.TelephoneNumber = AreaProvider.Default.CreateNumber(q, area);
            }
            else
            {
                var names = q.WordsOnly().Concat((What ?? "").WordsOnly()).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
                if (names.Any()) sp.Names = names;
            }

            var places = (Where ?? "").WordsOnly().ToArray();
            if (places.Any()) sp.Places = places;
            return sp;
        }

        public override string ToString() => $"{Query} / {What} / {Where} ({Offset}, {Count})";
    }
}
