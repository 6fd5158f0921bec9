/*
 * Exception for an API call that timed out; the cursor's paging loop catches it and retries the
 * same page.
 */
using System;
using System.Net.Http;

namespace CrmAddin.HighLevel.Api
{
    public class CloudflareTimeoutException : Exception
    {
        public CloudflareTimeoutException()
        {
        }

        public CloudflareTimeoutException(Exception inner) : base("Api Timed out", inner)
        {
        }
    }
}
