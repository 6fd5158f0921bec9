namespace CrmAddin.Autotask.Rest
{
    /// <summary>
    /// The base class for search filters.
    /// </summary>
    public abstract class Filter
    {
        /// <summary>
        /// The filter operation type.
        /// </summary>
        public string Op { get; set; }
    }

    /// <summary>
    /// The base class for comparison operations.
    /// </summary>
    public abstract class ComparisonFilter: Filter
    {
        /// <summary>
        /// The field to filter on.
        /// </summary>
        public string Field { get; set; }
    }

    /// <summary>
    /// A comparison filter.
    /// </summary>
    public class ComparisonFilter<T>: ComparisonFilter
    {
        /// <summary>
        /// The filter value.
        /// </summary>
        public T Value { get; set; }
    }

    /// <summary>
    /// Match fields that exist/do not exist.
    /// </summary>
    public class ExistFilter: ComparisonFilter
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="exists">True if field exists, false if it does not exist.</param>
        public ExistFilter(bool exists)
        {
            // The Op strings are sent as the operation in the filter JSON, so their spelling must
            // stay exactly as it is.
            Op = exists ? "exist" : "notExist";
        }
    }

    /// <summary>
    /// Match fields for set inclusion/not inclusion.
    /// </summary>
    public class InFilter<T>: ComparisonFilter
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="isIn">True if field is in the list, false if it is not in the list.</param>
        public InFilter(bool isIn)
        {
            // The Value array carries the set of values. Op alone selects whether the field must
            // be in the set or not in it.
            Op = isIn ? "in" : "notIn";
        }

        /// <summary>
        /// The values to match.
        /// </summary>
        public T[] Value { get; set; }
    }

    /// <summary>
    /// Match nested filters with an AND or OR operation.
    /// </summary>
    public class GroupFilter: Filter
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="and">True if the result should be an AND of the items. False if it should be an OR of items.</param>
        public GroupFilter(bool and)
        {
            // Items is not set by this constructor, so a group starts with null items until a
            // caller assigns an array.
            Op = and ? "and" : "or";
        }
        /// <summary>
        /// The items to match in the subquery.
        /// </summary>
        public Filter[] Items { get; set; }
    }
}
