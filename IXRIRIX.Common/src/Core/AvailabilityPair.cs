/*
 * Immutable value of an availability and its absence text, with equality over both parts.
 */
using System;

namespace IXRIRIX.Common.Core
{
    public struct AvailabilityPair
    {
        public static AvailabilityPair None { get; } = new AvailabilityPair(Availability.None);

        public Availability Availability { get; }
        public string AbsenceText { get; }

        /// <summary>
        /// Uses an empty string, not null, so new AvailabilityPair(x) is not equal to new
        /// AvailabilityPair(x, null). default(AvailabilityPair) also has a null text, so it never
        /// equals a pair built by this constructor.
        /// </summary>
        public AvailabilityPair(Availability av) : this(av, string.Empty)
        {
        }

        public AvailabilityPair(Availability av, string text)
        {
            this.Availability = av;
            this.AbsenceText = text;
        }

        public override bool Equals(object obj)
        {
            if (obj is AvailabilityPair)
            {
                var a = (AvailabilityPair) obj;
                return this.Equals(a);
            }
            return false;
        }

        public bool Equals(AvailabilityPair other)
        {
            // The text is compared with ordinal string equality, so case and whitespace count.
            return this.Availability == other.Availability && this.AbsenceText == other.AbsenceText;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((int) this.Availability * 397) ^ (this.AbsenceText != null ? this.AbsenceText.GetHashCode() : 0);
            }
        }

        public override string ToString()
        {
            return $"{this.Availability} {this.AbsenceText}";
        }
    }
}
