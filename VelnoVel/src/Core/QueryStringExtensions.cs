namespace VelnoVel.Core
{
    public static class QueryStringExtensions
    {
        /// <summary>
        /// Makes a value safe inside a quoted filter literal ('...') by doubling its single quotes.
        /// </summary>
        public static string EscapeQueryStringValue(this string value)
        {
            return value.Replace("'", "''");
        }
    }
}
