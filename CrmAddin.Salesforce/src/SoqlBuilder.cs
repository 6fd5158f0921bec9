/*
 * Builds a SOQL condition fragment from search values. Plain fields match each value as a
 * substring with LIKE, and encrypted fields match by equality. Conditions are appended to the
 * caller's StringBuilder and joined to any existing text with AND. With several values, encrypted
 * fields also get one equality test against all values joined by spaces.
 */
using System.Linq;
using System.Text;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Salesforce
{
    public static class SoqlBuilder
    {
        /// <summary>
        /// Returns the same builder so calls can chain; an empty builder gets no leading AND.
        /// </summary>
        public static StringBuilder AppendAndIfNotEmpty(StringBuilder query) => query.Length > 0 ? query.Append(" AND ") : query;

        public static void AppendFieldConditions(StringBuilder query, string[] values, string[] plainFieldNames, string[] encryptedFieldNames)
        {
            var tempValues = values.SelectNonEmptyAndTrim().Distinct().ToArray();
            // Joins the non-deduplicated list, so repeated values stay in the combined string.
            var multiValue = SoqlHelper.EscapeSoqlValue(string.Join(" ", values.SelectNonEmptyAndTrim()));
            var mixedValues = encryptedFieldNames.Length > 0 && plainFieldNames.Length > 0;

            if (encryptedFieldNames.Length + plainFieldNames.Length == 0 || tempValues.Length == 0) return;

            AppendAndIfNotEmpty(query);
            // Example: plain Name, encrypted Email__c, values a and b yield ((Name LIKE '%a%' AND
            // Name LIKE '%b%') OR Email__c = 'a b').
            if (plainFieldNames.Length + encryptedFieldNames.Length != 1 && values.Length > 1 && (encryptedFieldNames.Length > 1 || mixedValues)) query.Append("((");

            // Skipped for a single encrypted field with several values and no plain fields, which
            // gets only the combined equality test.
            if (plainFieldNames.Length > 0 || encryptedFieldNames.Length == 1 && values.Length == 1 || encryptedFieldNames.Length > 1)
            {
                // Loop through each value and add its field conditions.
                for (var j = 0; j < tempValues.Length; j++)
                {
                    var temp = SoqlHelper.EscapeSoqlValue(tempValues[j]);

                    if (j > 0) query.Append(" AND ");

                    if (plainFieldNames.Length > 1 || values.Length == 1 && mixedValues || encryptedFieldNames.Length > 1) query.Append('(');

                    var cnt = 0;
                    foreach (var fld in plainFieldNames)
                    {
                        if (cnt++ > 0) query.Append(" OR ");
                        query.AppendFormat("{0} LIKE '%{1}%'", fld, temp);
                    }

                    if (encryptedFieldNames.Length > 1 || values.Length == 1)
                    {
                        foreach (var fld in encryptedFieldNames)
                        {
                            if (cnt++ > 0) query.Append(" OR ");
                            query.AppendFormat("{0} = '{1}'", fld, temp);
                        }
                    }

                    if (plainFieldNames.Length > 1 || values.Length == 1 && mixedValues || encryptedFieldNames.Length > 1) query.Append(')');
                }
            }

            // Add the multi-value query fields
            if (values.Length <= 1) return;
            if (mixedValues || encryptedFieldNames.Length > 1)
                query.Append(") OR ");
            for (var j = 0; j < encryptedFieldNames.Length; j++)
            {
                if (j > 0) query.Append(" OR ");
                query.AppendFormat("{0} = '{1}'", encryptedFieldNames[j], multiValue);
            }

            if (mixedValues || encryptedFieldNames.Length > 1) query.Append(')');
        }
    }
}
