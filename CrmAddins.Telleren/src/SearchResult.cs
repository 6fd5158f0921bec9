/*
 * Pairs an address-book record with the tree nodes made for it; Nodes starts as an empty list.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddins.Telleren
{
    internal class SearchResult
    {
        internal AddressBookRecord Abr { get; set; }

        internal List<TreeNode> Nodes { get; private set; } = new List<TreeNode>();
    }
}
