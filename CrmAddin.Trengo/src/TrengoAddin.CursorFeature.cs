/*
 * Provides cursors over the contacts; SupportsDelta is false, so no incremental change tracking is
 * offered.
 */
using System;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Domain.Models;

namespace CrmAddin.Trengo
{
    public sealed partial class TrengoAddin
    {
        public bool SupportsDelta
        {
            get { return false; }
        }

        public ICursor GetCursor(CursorParameters p)
        {
            return new TrengoCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
        }
    }
}
