using System;
using System.Collections.Concurrent;

namespace IXRIRIX.Common.Localization
{
    // Memoises another provider's look-ups; areas and countries do not change while the program runs.
    public class CachedAreaProvider : BaseAreaProvider
    {
        private readonly BaseAreaProvider _inner;
        private readonly ConcurrentDictionary<Tuple<string, int?>, PhoneNumber> _numbers = new ConcurrentDictionary<Tuple<string, int?>, PhoneNumber>();
        private readonly ConcurrentDictionary<int, Area> _areas = new ConcurrentDictionary<int, Area>();
        private readonly ConcurrentDictionary<int, Area> _countryAreas = new ConcurrentDictionary<int, Area>();
        private readonly ConcurrentDictionary<int, Country> _countries = new ConcurrentDictionary<int, Country>();
        private readonly Lazy<Country[]> _allCountries;

        public CachedAreaProvider(BaseAreaProvider inner)
        {
            _inner = inner;
            _allCountries = new Lazy<Country[]>(() => _inner.GetCountries());
        }

        public override PhoneNumber CreateNumber(string tel, Area formattingArea = null)
        {
            // Keyed by the formatting area's id, as the result depends on the area and not on the instance.
            if (formattingArea != null && formattingArea.Id == 0 && formattingArea.Country?.Id != 0)
                return _inner.CreateNumber(tel, formattingArea);
            return _numbers.GetOrAdd(Tuple.Create(tel ?? "", formattingArea?.Id), k => _inner.CreateNumber(tel, formattingArea));
        }

        public override Area FindAreaById(int id) => _areas.GetOrAdd(id, _inner.FindAreaById);
        public override Area FindAreaByCountryId(int id) => _countryAreas.GetOrAdd(id, _inner.FindAreaByCountryId);
        public override Country[] GetCountries() => _allCountries.Value;
        public override Country FindCountryById(int id) => _countries.GetOrAdd(id, _inner.FindCountryById);
    }
}
