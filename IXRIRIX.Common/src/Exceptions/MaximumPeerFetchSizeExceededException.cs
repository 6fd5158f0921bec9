/*
 * Exception recording a Limit and the Total passed with it; no custom message is given to the
 * base.
 */
using System;

namespace IXRIRIX.Common.Exceptions
{
    public class MaximumPeerFetchSizeExceededException: Exception
    {
        public int Limit { get; }
        public int Total { get; }

        public MaximumPeerFetchSizeExceededException(int limit, int total)
        {
            Limit = limit;
            Total = total;
        }
    }
}
