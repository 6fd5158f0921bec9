namespace IXRIRIX.Common.CrmAddin {
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// It extends `CrmEntityType` with Cursor capabilities.
    /// 
    /// You should use it for synchronisation tasks that operate on the whole dataset.
    /// You should not use it for other tasks (eg. Search window).
    /// 
    /// If you already use modifiedAfterUtc and start/count parameters in your
    /// Crm class and you you've noticed that sometimes, when you sync data
    /// from your addin you do not fetch the whole data, and you miss some
    /// records then:
    /// add the Cursor support
    /// </summary>
    public abstract class CrmEntityTypeCursor : CrmEntityType
    {       
        /// <summary>
        /// Each page returns the cursor to pass into the next call, so paging follows the CRM's own
        /// position instead of an offset that shifts when records change between pages.
        /// </summary>
        public abstract Task<(IEnumerable<CrmEntity>, string cursor)> ListAsync(ICrmAddin addin,
            DateTime modifiedAfterUtc,
            string cursor,
            int count,
            CancellationToken cancellationToken);
    }
}
