using System;

namespace IXRIRIX.Common.Core
{
    /// <summary>
    /// Finds related data (activities, mails, appointments) by email address within a date window.
    /// </summary>
    public class RelatedSearchParameters
    {
        public string EmailAddress { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int Offset { get; set; }
        public int Count { get; set; }
        public bool WithPictures { get; set; }
    }
}
