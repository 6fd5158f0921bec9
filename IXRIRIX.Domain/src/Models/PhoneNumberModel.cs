/*
 * Stores a phone number as text plus numeric area ids for serialization. The constructor flattens
 * a PhoneNumber into those ids; ToPhoneNumber rebuilds one by resolving the ids through
 * AreaProvider.Default, and DialString repeats that rebuild on each read.
 */
using System;
using IXRIRIX.Common.Localization;

namespace IXRIRIX.Domain.Models
{
    [Serializable]
    public class PhoneNumberModel
    {
        public string AreaName
        {
            get;
            set;
        }

        public int? FormattingAreaId
        {
            get;
            set;
        }

        public int? FormattingAreaCountryId
        {
            get;
            set;
        }

        public int? AreaId
        {
            get;
            set;
        }

        public string Tel
        {
            get;
            set;
        }

        public PhoneNumberModel()
        {
        }

        public PhoneNumberModel(PhoneNumber phoneNumber)
        {
            Tel = phoneNumber.Tel;
            // A missing area or formatting area leaves its id null instead of throwing.
            AreaId = phoneNumber.Area?.Id;
            FormattingAreaId = phoneNumber.FormattingArea?.Id;
            FormattingAreaCountryId = phoneNumber.FormattingArea?.Country?.Id;
            AreaName = phoneNumber?.AreaName;
        }

        [Newtonsoft.Json.JsonIgnore]
        public string DialString => ToPhoneNumber().DialString;

        public PhoneNumber ToPhoneNumber()
        {
            var a = AreaId.HasValue ? AreaProvider.Default.FindAreaById(AreaId.Value) : null;

            var f = GetFormattingArea();

            return new PhoneNumber(Tel, a, f);
        }

        public Area GetFormattingArea()
        {
            // Null or zero counts as unset and the formatting area id wins, so ids 5 and 3 give
            // area 5, while id 0 with country 3 gives country 3's lookup.
            if (FormattingAreaId.GetValueOrDefault() != 0)
                return AreaProvider.Default.FindAreaById(FormattingAreaId.Value);
            else if (FormattingAreaCountryId.GetValueOrDefault() != 0)
                return AreaProvider.Default.FindAreaByCountryId(FormattingAreaCountryId.Value);

            return null;
        }
    }
}
