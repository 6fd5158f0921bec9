// Stand-in for the Act! SDK lookups (Act.Framework.Lookups): criteria columns by table and column, and lookups that
// filter the contacts or companies kept in the database with the criteria (LIKE with % and _ from the start of the
// value or a word, parentheses, AND/OR).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.MutableEntities;
using Act.Shared.Collections;

namespace Act.Framework.Lookups
{
    public enum LogicalOperator { None, And, Or }
    public enum OperatorEnum { EqualTo, Like }

    public class CriteriaColumn
    {
        internal CriteriaColumn(string table, string column)
        {
            Table = table;
            DisplayName = column;
        }

        internal string Table { get; }
        public string DisplayName { get; }
    }

    public class Criteria
    {
        public Criteria(LogicalOperator logicalOperator, int leftParentheses, int rightParentheses, CriteriaColumn column, OperatorEnum op, object value)
        {
            LogicalOperator = logicalOperator;
            LeftParentheses = leftParentheses;
            RightParentheses = rightParentheses;
            Column = column;
            Operator = op;
            Value = value;
        }

        public LogicalOperator LogicalOperator { get; set; }
        public int LeftParentheses { get; set; }
        public int RightParentheses { get; set; }
        public CriteriaColumn Column { get; }
        public OperatorEnum Operator { get; }
        public object Value { get; }
        public object Value2 { get; set; }

        internal bool Matches(MutableEntity entity)
        {
            var value = Convert.ToString(entity.Fields[Column.Table + "." + Column.DisplayName, true]) ?? "";
            var wanted = Convert.ToString(Value) ?? "";
            if (Operator == OperatorEnum.EqualTo)
                return string.Equals(value, wanted, StringComparison.OrdinalIgnoreCase);
            // Like Act!'s lookups, the pattern matches from the start of the value or of one of its words.
            var pattern = @"(^|\b)" + string.Concat(wanted.Select(c => c == '%' ? ".*" : c == '_' ? "." : Regex.Escape(c.ToString())));
            return Regex.IsMatch(value, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }
    }

    public class ContactLookup
    {
        private readonly IEnumerable<Contact> _found;

        internal ContactLookup(IEnumerable<Contact> found)
        {
            _found = found;
        }

        public ContactList GetContacts(SortCriteria[] sort) => new ContactList(_found);
    }

    public class CompanyLookup
    {
        private readonly IEnumerable<Company> _found;

        internal CompanyLookup(IEnumerable<Company> found)
        {
            _found = found;
        }

        public CompanyList GetCompanies(SortCriteria[] sort) => new CompanyList(_found);
    }

    public class LookupManager
    {
        private readonly ActFramework _act;

        internal LookupManager(ActFramework act)
        {
            _act = act;
        }

        // Any column of the two tables can be looked up by its name.
        public CriteriaColumn GetCriteriaColumn(string table, string column, bool isRealName) =>
            table == "TBL_CONTACT" || table == "TBL_COMPANY" ? new CriteriaColumn(table, column) : null;

        public ContactLookup LookupContactsReplace(Criteria[] criteria, bool includeUsers, bool includePrivate) =>
            new ContactLookup(_act.Contacts.All.Where(c => Evaluate(criteria, c)).ToList());

        public CompanyLookup LookupCompaniesReplace(Criteria[] criteria) =>
            new CompanyLookup(_act.Companies.All.Where(c => Evaluate(criteria, c)).ToList());

        // Evaluates "(a OR b) AND (c)" as the criteria list writes it: AND binds tighter than OR.
        private static bool Evaluate(Criteria[] criteria, MutableEntity entity)
        {
            var tokens = new List<object>();
            foreach (var c in criteria)
            {
                tokens.AddRange(Enumerable.Repeat<object>("(", c.LeftParentheses));
                tokens.Add(c.Matches(entity));
                tokens.AddRange(Enumerable.Repeat<object>(")", c.RightParentheses));
                if (c.LogicalOperator != LogicalOperator.None)
                    tokens.Add(c.LogicalOperator);
            }
            var i = 0;
            return Or(tokens, ref i);
        }

        private static bool Or(List<object> t, ref int i)
        {
            var result = And(t, ref i);
            while (i < t.Count && t[i] is LogicalOperator op && op == LogicalOperator.Or)
            {
                i++;
                result |= And(t, ref i);
            }
            return result;
        }

        private static bool And(List<object> t, ref int i)
        {
            var result = Term(t, ref i);
            while (i < t.Count && t[i] is LogicalOperator op && op == LogicalOperator.And)
            {
                i++;
                result &= Term(t, ref i);
            }
            return result;
        }

        private static bool Term(List<object> t, ref int i)
        {
            if ("(".Equals(t[i]))
            {
                i++;
                var inner = Or(t, ref i);
                i++;
                return inner;
            }
            return (bool)t[i++];
        }
    }
}
