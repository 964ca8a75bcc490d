namespace Fungus
{
    /// <summary>
    /// Supported operators for comparing two parameter values.
    /// </summary>
    public enum CompareOperator
    {
        /// <summary>
        /// Values are implicit, so reordering operators changes their numbers.
        /// </summary>
        Equals,
        NotEquals,
        LessThan,
        GreaterThan,
        LessThanOrEquals,
        GreaterThanOrEquals
    }
}
