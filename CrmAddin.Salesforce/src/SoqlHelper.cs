namespace CrmAddin.Salesforce;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary> A utility class that provides several methods to make working with dynamic SOQL queries simpler for the developer.</summary>
internal static class SoqlHelper
{
    /// <summary> Escapes a displayed search text for a SOQL query.</summary>
    /// <param name="original">The unescaped search text as it is displayed to the user.</param>
    /// <returns>The escaped search text that can be used within a SOQL query string.</returns>
    internal static string EscapeSoqlValue(string original)
    {
        string escaped = original;

        // Backslash must come first, or the backslashes added for quotes and wildcards would be
        // escaped again. For example, a'b becomes a\'b, not a\\'b.
        foreach (string char_to_escape in new[] { @"\", @"""", @"'", "_", "%" })
        {
            escaped = escaped.Replace(char_to_escape, @"\" + char_to_escape);
        }

        // Salesforce translates the escape sequences in SOQL queries internally on purpose.
        // If we do not do this by ourselves, the \n will become an actual newline and potentially harm the query.
        return escaped
            .Replace("\n", @"\n")
            .Replace("\r", @"\r")
            .Replace("\t", @"\t")
            .Replace("\b", @"\b")
            .Replace("\f", @"\f"); // FF
    }

    /// <summary>
    /// Supplements a dynamic SOQL query with a WHERE condition.
    /// </summary>
    /// <param name="soql">The dynamic SOQL query that is to supplemented with the given condition.</param>
    /// <param name="value">The value that is to be compared in the condition.</param>
    /// <param name="like">Determines if the condition should be a LIKE '%value%' condition. If this argument's value is false, the condition matches the exact value instead.</param>
    /// <param name="fields">The API-names of the fields that are to be checked against the given value.</param>
    internal static void AppendConditionToSoql(StringBuilder soql, string value, bool like, params string[] fields)
    {
        // Null or empty fields leave the query untouched, so no empty parentheses are written.
        if ((fields?.Length ?? 0) == 0)
        {
            return;
        }

        _ = soql.Append('(');

        foreach (string field in fields)
        {
            // The value is inserted verbatim, so it must already be passed through
            // EscapeSoqlValue.
            if (!like)
            {
                _ = soql.Append(field + " = '" + value + "' OR ");
            }
            else
            {
                _ = soql.Append(field + " LIKE '%" + value + "%' OR ");
            }
        }

        // Every field appends a trailing " OR ", so the last one is cut off before the group is
        // closed.
        if (soql.ToString(soql.Length - 4, 4).Equals(" OR ", StringComparison.Ordinal))
        {
            _ = soql.Remove(soql.Length - 4, 4);
        }

        // The trailing " AND " is left for the caller, who must append another condition or strip
        // it.
        _ = soql.Append(") AND ");
    }

    /// <summary> Inserts "%" between each char of the given telephone.</summary>
    /// <param name="tel">The number whose chars are to be separated by "%".</param>
    /// <returns>The number with "%" between each of its chars.</returns>
    internal static string InsertWildcards(string tel)
    {
        // For example, "123" becomes "1%2%3". An empty string stays empty.
        return string.Join("%", tel.AsEnumerable());
    }
}
